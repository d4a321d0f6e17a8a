/*
 * Base class for nodes in a tree addressed by path strings. Each element carries a settable
 * Parent, a Path string and a Children list that subclasses fill through AddElement. Nothing here
 * ties Parent to Children, so keeping the two in step is left to the AddElement implementations.
 */
using System.Collections.Generic;

namespace FileHandler
{
    public abstract class VCXFileSystemElement
    {
        private VCXFileSystemElement m_parent;

        protected List<VCXFileSystemElement> m_children = new List<VCXFileSystemElement>();
        protected string m_pathInVCX = string.Empty; 
        
		public VCXFileSystemElement()
        {
        }

        public VCXFileSystemElement Parent
        {
            get
            {
                return m_parent;
            }
            set
            {
                m_parent = value;
            }
        }

        public string Path
        {
            get
            {
                return m_pathInVCX;
            }
            set
            {
                m_pathInVCX = value;
            }
        }

        /// <summary>
        /// Returns the live list, so callers can change it directly.
        /// </summary>
        public List<VCXFileSystemElement> Children
        {
            get
            {
                return m_children;
            }
        }

        public abstract void AddElement(VCXFileSystemElement element);
    }
}
