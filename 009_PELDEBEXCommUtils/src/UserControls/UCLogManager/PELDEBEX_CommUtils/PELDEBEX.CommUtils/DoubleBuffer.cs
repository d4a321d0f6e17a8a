/*
 * Provides a lock-protected FIFO queue, plus a pair of such queues whose read and write roles swap
 * on Update. This lets producers add to one buffer while a consumer drains the other. At first the
 * first buffer is written and the second is read, and each Update exchanges them.
 */
using System;
using System.Collections.Generic;


namespace CommUtils.Buffer
{
	#region Class TBuffer<T>

	public class TBuffer<T>
	{
		LinkedList<T> m_msgBuffer = new LinkedList<T>( );
		
		#region Public Methods

		public bool Add( T message )
		{
			lock( m_msgBuffer )
			{
				try
				{
					m_msgBuffer.AddLast( message );
					return true;
				}
				catch( Exception ex )
				{
					string s = ex.Message;
					// Any exception from the list is swallowed and reported only as false.
					return false;
				}
			}
		}
		
		public T Next( )
		{
			lock( m_msgBuffer )
			{
				if( m_msgBuffer.Count > 0 )
				{
					T message = m_msgBuffer.First.Value;
					
					m_msgBuffer.RemoveFirst( );
					
					return message;
				}
				
				// An empty buffer yields default(T), which callers can't tell apart from a stored
				// default value.
				return default( T );
			}
		}
		
		#endregion Public Methods
		
		public int Count
		{
			get
			{
				lock( m_msgBuffer )
				{
					return m_msgBuffer.Count;
				}
			}
		}
		
		public void Clear( )
		{
			lock( m_msgBuffer )
			{
				m_msgBuffer.Clear( );
			}
		}
	}
	#endregion Class TBuffer<T>
	
	#region Class TDoubleBuffer<T>

	public class TDoubleBuffer<T>
	{
		private TBuffer<T> m_msgBufferOne = new TBuffer<T>( );
		private TBuffer<T> m_msgBufferTwo = new TBuffer<T>( );
		private Boolean m_bChangeBuffer = false;

		#region Public Properties

		public TBuffer<T> ActiveReadBuffer
		{
			get
			{
				// The flag is read without a lock, and a buffer reference fetched before Update
				// keeps pointing at the same buffer afterwards.
				return ( m_bChangeBuffer ? m_msgBufferOne : m_msgBufferTwo );
			}
		}
		
		public TBuffer<T> ActiveWriteBuffer
		{
			get
			{
				return ( m_bChangeBuffer ? m_msgBufferTwo : m_msgBufferOne );
			}
		}
		
		#endregion Public Properties
		
		#region Public Methods

		public void Update( )
		{
			lock( m_msgBufferOne )
			{
				lock( m_msgBufferTwo )
				{
					if( m_bChangeBuffer )
						m_bChangeBuffer = false;
					else
						m_bChangeBuffer = true;
				}
			}
		}
		
		#endregion Public Methods
	}
	#endregion Class TDoubleBuffer<T> 
}
