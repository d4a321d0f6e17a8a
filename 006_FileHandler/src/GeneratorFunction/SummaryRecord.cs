namespace App
{
	public class SummaryRecord
	{
		public string Name;

		public bool IsLocked;

		public string Label;

		public SummaryRecord()
		{
			this.Name = string.Empty;
			// Name and Label start empty. IsLocked is true when ConfigIntReader returns nonzero.
			this.IsLocked = ConfigIntReader.c699d338bad638253c5039f68333df9d0(88) != 0;
			this.Label = string.Empty;
		}
	}
}
