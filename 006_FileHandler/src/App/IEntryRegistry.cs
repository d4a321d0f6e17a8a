/*
 * Exposes text entries both through a serializer and as text resources keyed by integer.
 */
using System.Collections.Generic;
namespace App
{
	public interface IEntryRegistry : IStringProvider
	{
		DataSetTextSerializer Entries
		{
			get;
		}
		Dictionary<int, TextResource> EntriesById
		{
			get;
		}

	}
}
