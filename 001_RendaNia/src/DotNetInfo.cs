using System;

namespace App
{
    public class FrameworkInstall : IComparable
    {
        private Version _version = null;
        private string _name = string.Empty;
        private int? _sp = null;

        public FrameworkInstall(string name, object sp, object version)
        {
            _name = name;
            if ( sp != null)
            {
                _sp = (int) sp;
            }

            if (version != null)
            {
                this._version = new Version((string)version);
            }
        }

        private string GetName()
        {
            string name = _name;
            if ( _sp.HasValue)
            {
                name = string.Format("{0} {1}", name , _sp.Value.ToString());
            }

            return name;
        }

        public int CompareTo(object obj)
        {
            if (obj is FrameworkInstall)
            {
                FrameworkInstall lhs = (FrameworkInstall)obj;
                if ( lhs.Version != null)
                {
                    if ( this.Version != null)
                    {
                        return lhs.Version.CompareTo(this.Version); 
                    }
                }

                return 1;
            }

            throw new ArgumentException("Wrong object type");
        }

        public string DisplayName
        {
            get { return GetName(); }
        }

        public string KeyName
        {
            get { return _name;}
        }

        public int? Release
        {
            get {return _sp;}
        }

        public Version Version
        {
            get { return _version; }
        }
    }
}
