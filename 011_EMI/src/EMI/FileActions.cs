using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EMI
{
    public delegate void DebugInfoEventDelegate(object sender, string debugInfo);

    public class FileActions
    {
        public event DebugInfoEventDelegate DebugInfoEvent;

        private UInt32 m_maxMessageSize = 240;
        ExternalMessageInterface m_EMI;

        public FileActions(ExternalMessageInterface EMI)
        {
            m_EMI = EMI;
        }

        public bool DeleteFile(string path)
        {
            LogDebugInfo("Deleting file " + path + ".");
            if (path.Contains("*"))
            {//delete a defined type of files
                if (ClearFolder(path.Remove(path.LastIndexOf('*')), true, path.Substring(path.LastIndexOf('*') + 1)))
                    return true;
            }
            else
            {//delete individual file
                if (m_EMI.DeleteFile(path))
                    return true;
            }
            LogDebugInfo("Failed to delete file " + path + ".");
            return false;
        }

        public bool DeleteFolder(string path)
        {
            LogDebugInfo("Deleting folder " + path + ".");
            if (ClearFolder(path, false))
                return true;
            else
                return false;
        }

        public bool MakeDirectory(string path)
        {
            LogDebugInfo("Making directory " + path + ".");
            return m_EMI.Mkdir(path);
        }

        public bool RemoveDirectory(string path)
        {
            LogDebugInfo("Removing directory " + path + ".");
            return m_EMI.Rmdir(path);
        }

        public bool SendFile(string path, byte[] file)
        {//file input is a binary array, this allows us to send any type of file.
            byte handle = 0;
            byte errorCode = 0;
            UInt32 filePosition = 0;
            UInt32 writeLength = 0;


            //attempt to open it for writing
            if (m_EMI.OpenFile(2, path, ref handle, ref errorCode))
            {
                bool extraCloseAttempt = false;
                //write to the file until it is all transferred.
                while (filePosition < (uint)file.Length)
                {
                    if (((uint)file.Length - filePosition) > m_maxMessageSize)
                        writeLength = m_maxMessageSize;
                    else
                        writeLength = ((uint)file.Length - filePosition);

                    byte[] fileFragment = new byte[writeLength];
                    Array.Copy(file, filePosition, fileFragment, 0, writeLength);


                    if (!m_EMI.WriteFile(handle, writeLength, filePosition, fileFragment, ref errorCode))
                    {
                        if (errorCode == 22 &&
                            !extraCloseAttempt)
                        {//Highly frequest issue. 

                            extraCloseAttempt = true;
                            continue;
                        }
                        else
                        {
                            m_EMI.CloseFile(handle);
                            return false;
                        }
                    }
                    extraCloseAttempt = false;
                    filePosition += writeLength;
                }
                //close the open file.
                return m_EMI.CloseFile(handle);
            }
            //opening the file for writing failed.
            else
                return false;
        }

        public bool GetFile(string path, out byte[] file)
        {
            byte handle = 0;
            byte errorCode = 0;
            UInt32 readPosition = 0;
            byte[] readBuffer = new byte[0];
            file = new byte[0];
            bool open = m_EMI.OpenFile(1, path, ref handle, ref errorCode);
            if (!open)
            {
                return false;
            }
            do
            {                
                if (m_EMI.ReadFile(handle, (int)m_maxMessageSize, readPosition, ref readBuffer, ref errorCode))
                {//give it a max message buffer, if for some reason the number of bytes read is greater than it, the result will be that it will only return the latest message
                    byte[] returnFile = new byte[readBuffer.Length + file.Length];
                    System.Buffer.BlockCopy(file, 0, returnFile, 0, file.Length);
                    System.Buffer.BlockCopy(readBuffer, 0, returnFile, file.Length, readBuffer.Length);
                    readPosition += (UInt32)readBuffer.Length;
                    file = returnFile;

                }
                else
                {
                    if (errorCode == 5)//eof
                        break;
                    else
                    {
                        m_EMI.CloseFile(handle);
                        return false;
                    }
                }

            } while (readBuffer.Length == m_maxMessageSize);//if file_operation.length == maxmessagesize then read readPosition += MaxMessageSize and try again. Else loop has reached the end of the file.
            return m_EMI.CloseFile(handle);
            
        }

        public bool GetDirList(string dirPath, ref List<string> list)
        {
            LogDebugInfo("Getting directory listing for path " + dirPath + ".");

            string dirStr = string.Empty;
            list = new List<string>();
            int nextEntry = 0;
            byte errorCode = 0;
            while (m_EMI.DirList(nextEntry++, dirPath, ref dirStr, ref errorCode))
            {
                LogDebugInfo("Found entry " + dirStr);
                list.Add(dirStr);
            }
            return true;

        }

        #region Private functions
        bool ClearFolder(string folderPath, bool clearOnlyFiles, string fileEnding = "")
        {

            List<string> dirList = null;
            GetDirList(folderPath, ref dirList);
            for (int iter = 2; iter < dirList.Count; iter++)
            {
                string entryName = string.Empty;
                //filename maybe 16 chars long, including the whitespace characters. Need to remove the whitespace characters.
                for (int jiter = 0; jiter < 28; jiter++)
                {
                    if (dirList[iter][jiter] != (char)0x20)
                    {
                        entryName += dirList[iter][jiter];
                    }
                }
                if (dirList[iter].Contains("DIR"))
                {//is a directory, delete it's inner contents, then itself.
                    if (!clearOnlyFiles)
                    {
                        if (false == ClearFolder(Path.Combine(folderPath, entryName).Replace("\\", "/"), clearOnlyFiles))
                            return false;
                    }
                }
                else if (entryName.EndsWith(fileEnding))
                {//is a file (of the type asked for), delete it.
                    if (false == DeleteFile(Path.Combine(folderPath, entryName).Replace("\\", "/")))
                        return false;
                }
            }
            if (clearOnlyFiles)
                return true;

            return RemoveDirectory(folderPath);
        }

        void LogDebugInfo(string message)
        {
            if (DebugInfoEvent != null)
                DebugInfoEvent(this, message);
        }
        #endregion
    }
}
