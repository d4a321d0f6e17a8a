using System;
using System.Data;

namespace App
{
	/// <summary>
	/// Exposes fixed columns of one DataRow as text, with column names taken from ResourceStrings
	/// by index.
	/// </summary>
	public class DataRowReader
	{

		private DataRow row;

		public DataRowReader(DataRow row)
		{
			this.row = row;
		}

		/// <summary>
		/// A missing column gives an empty string instead of throwing, and a DBNull value also
		/// becomes empty through ToString.
		/// </summary>
		private string GetColumnText(string columnName)
		{
			if (row.Table.Columns.Contains(columnName))
			{
				return row[columnName].ToString();
			}
			return string.Empty;
		}

		public string FirstText
		{
			get
			{
				return this.GetColumnText(ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(394));
			}
		}

		public string SecondText
		{
			get
			{
				return this.GetColumnText(ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(117));
			}
		}

		public string ThirdText
		{
			get
			{
				return this.GetColumnText(ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(411));
			}
		}

		public string FourthText
		{
			get
			{
				return this.GetColumnText(ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(424));
			}
		}

		public string FifthText
		{
			get
			{
				return this.GetColumnText(ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(431));
			}
		}

		public string SixthText
		{
			get
			{
				return this.GetColumnText(ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(83));
			}
		}

		public string SeventhText
		{
			get
			{
				return this.GetColumnText(ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(446));
			}
		}
	}
}
