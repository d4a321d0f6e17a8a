using System;

namespace App
{
	internal static class PathCombiner
	{
		/// <summary>
		/// 依基準路徑與其他路徑產生相等對象的路徑
		/// </summary>
		/// <param name="basePath">基準路徑 (Base Path)</param>
		/// <param name="otherPath">其他路徑 (Another Path)</param>
		public static string CombinePaths(string basePath, string otherPath)
		{
			// An empty base returns otherPath unchanged.
			if (string.Compare(basePath, string.Empty) == 0)
			{
				return otherPath;
			}

			// A base ending in '/', '\' or the ResourceStrings suffix is returned as is, and
			// otherPath is ignored.
			if (basePath.EndsWith(ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(472)) || (basePath.LastIndexOf('/') == basePath.Length - 1) || (basePath.LastIndexOf('\\') == basePath.Length - 1))
			{
				return basePath;
			}

			string basePathCopy = basePath;

			string[] baseParts = basePathCopy.Split(new char[] {'\\'});
			System.String otherPathCopy = otherPath;
			string[] otherParts;
			otherParts = otherPathCopy.Split(new char[] {'\\'});
			var lastBaseIndex = baseParts.Length - 1;
			var skipCount = 0;

			// Each leading segment that matches the prefix drops one trailing base segment.
			// Counting stops at the first segment that does not match.
			foreach (string segment in otherParts)
			{
				if (!segment.StartsWith(ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(475)))
				{
					break;
				}

				lastBaseIndex--;
				skipCount++;
			}

			// Throws when every segment of otherPath matched, since nothing would be left to
			// append.
			if (skipCount > otherParts.Length - 1)
			{
				throw new Exception(string.Concat(new string[] {ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(480), otherPath, ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(527), basePath, ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(472)}));
			}

			string child = string.Empty;

			// If more segments match than the base has, lastBaseIndex goes negative and no base
			// segments are kept. Example: base a\b\c with one matching segment and tail d gives
			// a\b\d.
			for (int baseIndex = 0; baseIndex <= lastBaseIndex; baseIndex += 1)
			{
				child += baseParts[baseIndex] + '\\';
			}
			for (int otherIndex = skipCount; otherIndex <= otherParts.Length - 1; otherIndex += 1)
			{
				child += otherParts[otherIndex] + '\\';
			}

			// The trailing '\' is removed before the replacement is applied.
			return child.Remove(child.LastIndexOf('\\')).Replace(ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(536), ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(541));
		}
	}
}
