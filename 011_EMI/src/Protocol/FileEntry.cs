using System;

namespace Protocol
{
	public class FileEntry
	{
		public FileEntry(string entry)
		{
			char[] separators = new char[NumericReader.ReadInt32(1024)];
			separators[NumericReader.ReadInt32(1028)] = (char)NumericReader.ReadInt32(1032);
			string[] array = entry.Split(separators, (StringSplitOptions)NumericReader.ReadInt32(1036));
			this.Name = array[NumericReader.ReadInt32(1040)];
			this.Size = Convert.ToUInt32(array[NumericReader.ReadInt32(1044)]);
			for (int i = NumericReader.ReadInt32(1048); i < array.Length; i += NumericReader.ReadInt32(1064))
			{
				string text = array[i];
				if (text.Contains(StringReader.ReadString(28)))
				{
					this.Attribute = this.Attribute;
				}
				if (text.Contains(StringReader.ReadString(31)))
				{
					this.Attribute = (AccessFlags)((int)this.Attribute | NumericReader.ReadInt32(1052));
				}
				if (text.Contains(StringReader.ReadString(34)))
				{
					this.Attribute = (AccessFlags)((int)this.Attribute | NumericReader.ReadInt32(1056));
				}
				if (text.Contains(StringReader.ReadString(37)))
				{
					this.Attribute = (AccessFlags)((int)this.Attribute | NumericReader.ReadInt32(1060));
				}
			}
		}

		public string Name { get; private set; }
		public uint Size { get; private set; }
		public AccessFlags Attribute { get; private set; }
	}
}
