namespace App
{
	public class PageRecord
	{
		public int Id;

		public string Title;

		public string Description;

		public string Author;

		public string Notes;

		public bool IsEnabled;

		public bool IsHidden;

		public int Priority;

		public string Url;

		public string Path;

		public bool IsDefault;

		private PackageConfig parent;

		/// <summary>
		/// Text fields start empty rather than null. Id and Priority come from ConfigIntReader, and
		/// each flag is true when its read value is nonzero.
		/// </summary>
		public PageRecord(PackageConfig parent)
		{
			this.Parent = parent;
			this.Id = ConfigIntReader.c699d338bad638253c5039f68333df9d0(68);
			this.Title = string.Empty;
			this.Description = string.Empty;
			this.Author = string.Empty;
			this.Notes = string.Empty;
			this.IsEnabled = ConfigIntReader.c699d338bad638253c5039f68333df9d0(72) != 0;
			this.IsHidden = ConfigIntReader.c699d338bad638253c5039f68333df9d0(76) != 0;
			this.Priority = ConfigIntReader.c699d338bad638253c5039f68333df9d0(80);
			this.Url = string.Empty;
			this.Path = string.Empty;
			this.IsDefault = ConfigIntReader.c699d338bad638253c5039f68333df9d0(84) != 0;
		}

		public PackageConfig Parent
		{
			get
			{
				return this.parent;
			}
			set
			{
				this.parent = value;
			}
		}
	}
}
