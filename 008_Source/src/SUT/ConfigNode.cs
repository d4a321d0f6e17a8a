using System;
using System.Collections.Generic;
using FileHandler;

namespace App
{
    /// <summary>
    /// An element of an opened .vcx package: a module folder (ConfigNode) or a file of it (ModuleItem)
    /// </summary>
    public class ConfigItem : VCXFileSystemElement
    {
        private string _name;

        public ConfigItem(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// The names from the root down to this element, separated by "/" (the root has none)
        /// </summary>
        public string FullPath
        {
            get
            {
                ConfigItem parent = (ConfigItem)Parent;
                if (parent == null || parent.FullPath == string.Empty)
                {
                    return _name;
                }
                return string.Concat(parent.FullPath, "/", _name);
            }
        }

        public override void AddElement(VCXFileSystemElement element)
        {
            element.Parent = this;
            m_children.Add(element);
        }
    }

    /// <summary>
    /// A module folder of the package: its content VDB names the files it sends and where
    /// </summary>
    public class ConfigNode : ConfigItem
    {
        private ContentVDB _package;
        private bool _isChecked = true;
        private bool _isLocked;

        public ConfigNode(string name, ContentVDB package, bool locked)
            : base(name)
        {
            _package = package;
            _isLocked = locked;
        }

        public ContentVDB Package
        {
            get { return _package; }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        public bool DefaultChecked
        {
            get { return true; }
        }

        /// <summary>
        /// A module that the package does not list as optional (COMPONENTS column OR) is always sent
        /// </summary>
        public bool IsLocked
        {
            get { return _isLocked; }
        }

        public bool IsEditable
        {
            get { return !_isLocked; }
        }

        public bool HasFixedState
        {
            get { return _isLocked; }
        }

        public bool FixedState
        {
            get { return DefaultChecked; }
        }

        /// <summary>
        /// The package has no hidden modules and no radio groups
        /// </summary>
        public bool Hidden
        {
            get { return false; }
        }

        public bool IsRadio
        {
            get { return false; }
        }

        public int RadioGroup
        {
            get { return 0; }
        }
    }

    /// <summary>
    /// A file of a module: its content and the path it is sent to on the drive (Path)
    /// </summary>
    public class ModuleItem : ConfigItem
    {
        private byte[] _data;

        public ModuleItem(string name, string targetPath, byte[] data)
            : base(name)
        {
            Path = targetPath;
            _data = data;
        }

        public byte[] Data
        {
            get { return _data; }
        }
    }

    /// <summary>
    /// An opened package: the tree of its modules and the list of them
    /// </summary>
    public class LoadRequest
    {
        private ConfigNode _root = new ConfigNode(string.Empty, null, false);
        private List<ConfigNode> _nodes = new List<ConfigNode>();

        public ConfigNode Root
        {
            get { return _root; }
        }

        public List<ConfigNode> Nodes
        {
            get { return _nodes; }
        }
    }
}
