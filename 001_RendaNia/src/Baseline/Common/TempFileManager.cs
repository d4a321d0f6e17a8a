/*
 * Keeps a process-wide list of file paths registered with AddFile and deletes the ones that still
 * exist when DeleteTempFiles runs. The list is never cleared. The first delete that fails ends the
 * loop and leaves the later files in place.
 */
using System.Collections.Generic;
using System.IO;
using System;

namespace RendaNia
{
    public static class TempFileManager
    {
        private static List<string> m_files;

        static TempFileManager()
        {
            m_files = new List<string>();
        }

        public static void AddFile(string file)
        {
            try
            {
                m_files.Add(file);
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to add temporary file. " + ex.Message);
            }
        }

        public static void DeleteTempFiles()
        {
            try
            {
                foreach (String s in m_files)
                {
                    if (File.Exists(s))
                    {
                        File.Delete(s);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to delete temporary files. " + ex.Message);
            }
        }
    }
}
