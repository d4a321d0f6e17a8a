/*
 * Wraps a byte array as an IByteSource, keeping the caller's array reference rather than a copy.
 */
namespace App.Bootloader
{
	internal class RawPayload : IByteSource
	{
		private byte[] data;

		public byte[] Data
		{
			get
			{
				return this.data;
			}
			set
			{
				this.data = value;
			}
		}

		public RawPayload(byte[] data)
		{
			this.data = data;
		}
	}
}
