using System.IO;
using System.Threading;

namespace App.Bootloader
{
	public class FileChunkContext
	{
		private FileStream m_stream;
		
		private byte[] m_source;
		
		private byte[] m_buffer;
		
		private ManualResetEvent m_signal;

		public FileChunkContext(FileStream stream, byte[] source, ManualResetEvent signal)
		{
			this.m_stream = stream;
			this.m_source = source;
			this.m_signal = signal;
			m_buffer = new byte[m_source.Length];
		}
		
		public FileStream Stream
		{
			get
			{
				return m_stream;
			}
		}
		
		public byte[] Source
		{
			get
			{
				return m_source;
			}
		}
		
		public byte[] Buffer
		{
			get
			{
				return m_buffer;
			}
		}
		
		public ManualResetEvent Signal
		{
			get
			{
				return m_signal;
			}
		}
	}
}
