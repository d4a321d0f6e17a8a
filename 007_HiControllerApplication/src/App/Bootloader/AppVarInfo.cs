/*
 * Holds a settable title and a fixed array of labels, all read from the string resource lookup
 * once, in the static constructor that runs before the class is first used. Label slots come from
 * ConstantSource lookups rather than literal indices, so the array's length and where each string
 * lands depend on the values those lookups return.
 */
using App.Bootloader;

namespace App.Bootloader
{
	public class ResourceStrings
	{
		/// <summary>
		/// Shared by the whole process, so the Title setter changes it for every reader.
		/// </summary>
		private static string title;

		/// <summary>
		/// Labels returns this same array, so callers can change its entries in place even though
		/// it has no setter.
		/// </summary>
		private static string[] labels;

		public static string Title
		{
			get
			{
				return ResourceStrings.title;
			}
			set
			{
				ResourceStrings.title = value;
			}
		}

		public static string[] Labels
		{
			get
			{
				return ResourceStrings.labels;
			}
		}

		static ResourceStrings()
		{
			ResourceStrings.title = ResourceLookup.GetString(4598 - 3560);
			// Every slot index used below must be less than this length, or the static constructor
			// throws and the type becomes unusable.
			string[] labels = new string[ConstantSource.GetInt(324)];
			// If two lookups return the same index, the later string overwrites the earlier one,
			// and any slot left unassigned stays null.
			labels[ConstantSource.GetInt(328)] = ResourceLookup.GetString(4631 - 3560);
			labels[ConstantSource.GetInt(332)] = ResourceLookup.GetString(4664 - 3560);
			labels[ConstantSource.GetInt(336)] = ResourceLookup.GetString(4695 - 3560);
			labels[ConstantSource.GetInt(340)] = ResourceLookup.GetString(4728 - 3560);
			labels[ConstantSource.GetInt(344)] = ResourceLookup.GetString(4759 - 3560);
			labels[ConstantSource.GetInt(348)] = ResourceLookup.GetString(4782 - 3560);
			labels[ConstantSource.GetInt(352)] = ResourceLookup.GetString(4803 - 3560);
			labels[ConstantSource.GetInt(356)] = ResourceLookup.GetString(4834 - 3560);
			labels[ConstantSource.GetInt(360)] = ResourceLookup.GetString(4879 - 3560);
			labels[ConstantSource.GetInt(364)] = ResourceLookup.GetString(4912 - 3560);
			labels[ConstantSource.GetInt(368)] = ResourceLookup.GetString(4949 - 3560);
			labels[ConstantSource.GetInt(372)] = ResourceLookup.GetString(4986 - 3560);
			labels[ConstantSource.GetInt(376)] = ResourceLookup.GetString(5015 - 3560);
			labels[ConstantSource.GetInt(380)] = ResourceLookup.GetString(5060 - 3560);
			labels[ConstantSource.GetInt(384)] = ResourceLookup.GetString(5085 - 3560);
			labels[ConstantSource.GetInt(388)] = ResourceLookup.GetString(5126 - 3560);
			labels[ConstantSource.GetInt(392)] = ResourceLookup.GetString(5167 - 3560);
			labels[ConstantSource.GetInt(396)] = ResourceLookup.GetString(5204 - 3560);
			labels[ConstantSource.GetInt(400)] = ResourceLookup.GetString(5243 - 3560);
			labels[ConstantSource.GetInt(404)] = ResourceLookup.GetString(5270 - 3560);
			labels[ConstantSource.GetInt(408)] = ResourceLookup.GetString(5297 - 3560);
			labels[ConstantSource.GetInt(412)] = ResourceLookup.GetString(5340 - 3560);
			labels[ConstantSource.GetInt(416)] = ResourceLookup.GetString(5371 - 3560);
			labels[ConstantSource.GetInt(420)] = ResourceLookup.GetString(5406 - 3560);
			labels[ConstantSource.GetInt(424)] = ResourceLookup.GetString(5441 - 3560);
			labels[ConstantSource.GetInt(428)] = ResourceLookup.GetString(5476 - 3560);
			labels[ConstantSource.GetInt(432)] = ResourceLookup.GetString(5519 - 3560);
			labels[ConstantSource.GetInt(436)] = ResourceLookup.GetString(5534 - 3560);
			labels[ConstantSource.GetInt(440)] = ResourceLookup.GetString(5549 - 3560);
			labels[ConstantSource.GetInt(444)] = ResourceLookup.GetString(5566 - 3560);
			labels[ConstantSource.GetInt(448)] = ResourceLookup.GetString(5587 - 3560);
			labels[ConstantSource.GetInt(452)] = ResourceLookup.GetString(5642 - 3560);
			labels[ConstantSource.GetInt(456)] = ResourceLookup.GetString(5663 - 3560);
			labels[ConstantSource.GetInt(460)] = ResourceLookup.GetString(5702 - 3560);
			// Assigned only after every slot is set, so Labels never returns a partly filled
			// array.
			ResourceStrings.labels = labels;
		}
	}
}
