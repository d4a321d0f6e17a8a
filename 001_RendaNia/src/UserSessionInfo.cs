using System;
using System.IO;
using System.Xml.Serialization;

namespace RendaNia.SessionLogger
{
    [Serializable]
    public class UserSessionInfo : IComparable
    {
        public UserSessionInfo()
        {
        }

        public UserSessionInfo(string strFilepath, DateTime timestamp)
        {
            this.Filepath = strFilepath;
            this.Timestamp = timestamp;
        }

        public void Save()
        {
            string strInfoPath = Path.Combine(Path.Combine(Path.GetDirectoryName(this.Filepath), Path.GetFileNameWithoutExtension(this.Filepath)), UserSessionInfoFileName);
            XmlSerializer serializer = new XmlSerializer(typeof(UserSessionInfo));
            TextWriter writer = new StreamWriter(strInfoPath);
            serializer.Serialize(writer, this);
            writer.Close();
        }

        public int CompareTo(object obj)
        {
            if (obj is UserSessionInfo)
            {
                UserSessionInfo usi = (UserSessionInfo)obj;
                return this.Timestamp.CompareTo(usi.Timestamp);
            }

            throw new ArgumentException("Wrong object type");
        }

        public static string UserSessionInfoFileName
        {
            get { return "UserSessionInfo.xml"; }
        }

        public string Filepath { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
