using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace App
{
	public static class FileHelper
	{
		/// <summary>
		/// 儲存一個檔案
		/// </summary>
		/// <param name="filePath">檔案完整名稱</param>
		/// <param name="content">檔案內容</param>
		public static void WriteBytes(string filePath, byte[] content)
		{
			// FileMode.Create truncates an existing file, so the old content is fully replaced.
			var stream = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
			var writer = new BinaryWriter(stream);

			try
			{
				writer.Write(content);
			}
			finally
			{
				// The writer is closed before the stream so its buffered bytes are flushed. Both
				// are closed even if Write throws.
				writer.Close();
				stream.Close();
			}
		}

		/// <summary>
		/// 加載一個檔案
		/// </summary>
		/// <param name="filePath">檔案完整名稱</param>
		public static byte[] ReadBytes(string filePath)
		{
			byte[] content = null;

			var stream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);

			try
			{
				//讀取檔案
				var length = (int)stream.Length;

				content = new byte[length];

				int bytesRead;
				int offset = 0;

				// Read may return fewer bytes than requested, so the loop keeps reading until it
				// returns 0.
				while ((bytesRead = stream.Read(content, offset, length - offset)) > 0)
				{
					offset += bytesRead;
				}
			}
			finally
			{
				stream.Close();
			}

			return content;
		}

		/// <summary>
		/// 尋找某一層 IIS 之下所有包含在主資料夾的檔案資訊
		/// </summary>
		/// <param name="directoryPath">完整資料夾名稱</param>
		/// <param name="pattern">搜尋的檔案格式</param>
		/// <param name="option">搜尋方式</param>
		public static List<FileInfo> FindFiles(string directoryPath, string pattern, SearchOption option)
		{
			var directory = new System.IO.DirectoryInfo(directoryPath);
			// The caller's pattern is always prefixed with a ResourceStrings value before
			// searching.
			return directory.GetFiles(ResourceStrings.c6ac4aa2b00a8967b53fa13bb2ccac84b(463) + pattern, option).ToList();
		}

		/// <summary>
		/// 尋找某一層 IIS 之下所有包含在主資料夾的資料夾資訊
		/// </summary>
		/// <param name="directoryPath">完整資料夾名稱</param>
		public static List<DirectoryInfo> FindDirectories(string directoryPath)
		{
			// Lists only immediate subdirectories, not nested ones.
			string[] directoryNames = System.IO.Directory.GetDirectories(directoryPath);
			List<DirectoryInfo> directories = new List<DirectoryInfo>();

			foreach (string directoryName in directoryNames)
			{
				directories.Add(new DirectoryInfo(directoryName));
			}

			return directories;
		}

		/// <summary>
		/// 利用串流轉換 Byte Code
		/// </summary>
		/// <param name="bytes">Byte Code</param>
		public static Stream ToMemoryStream(byte[] bytes)
		{
			return new MemoryStream(bytes);
		}
	}
}
