/*
 * Tree model for branding settings: an abstract node with a name, a parent link and a child list;
 * container kinds that accept only Option children; and Option, a leaf that holds a string value.
 * BrandDocument builds these while reading and walks them when writing. AddElement sets Parent,
 * and the cast in UpdateOptionValue relies on containers holding only Options.
 */
using System;
using System.Collections.Generic;

namespace RendaNia.Branding
{
    public abstract class BrandDocumentElement
    {
        private BrandDocumentElement m_parent;
        private string m_name = string.Empty;
        /// <summary>
        /// Protected so that subtypes add to it directly in AddElement; Children exposes this same
        /// list.
        /// </summary>
        protected List<BrandDocumentElement> m_children = new List<BrandDocumentElement>();

        public BrandDocumentElement(string name)
        {
            m_name = name;
        }

        /// <summary>
        /// Finds the first child whose name equals optionName exactly, case-sensitively unlike
        /// BrandDocument's lookup, and sets its value; throws when no child matches. On an Option
        /// it always throws, since an Option never gets children.
        /// </summary>
        public void UpdateOptionValue(string optionName, string optionValue)
        {
            try
            {
                bool found = false;
                foreach (BrandDocumentElement element in m_children)
                {
                    if (element.Name.Equals(optionName)) 
                    {
                        ((Option)element).Value = optionValue;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    throw(new Exception("Option not found."));
                }
            }
            catch (Exception ex)
            {
                throw(new Exception("Failed to update option value. Reason: " + ex.Message));
            }
        }

        /// <summary>
        /// Returns whether the element was accepted; containers refuse non-Options by returning
        /// false, which BrandDocument does not check.
        /// </summary>
        public abstract bool AddElement(BrandDocumentElement element);

        public string Name
        {
            get { return m_name; }
        }

        public BrandDocumentElement Parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        public List<BrandDocumentElement> Children
        {
            get { return m_children; }
        }
    }

    /// <summary>
    /// Window, ToolBar, Function, Image and ColorSet differ only in type, which BrandDocument tests
    /// to pick a node name when saving.
    /// </summary>
    class Window : BrandDocumentElement
    {
        public Window(string name) : base(name) {}

        public override bool AddElement(BrandDocumentElement element) 
        {
            if (element is Option)
            {
                // The back-link is set before adding, so each option's Parent is its container.
                element.Parent = this;
                m_children.Add(element);
                return true;
            }

            return false;
        }
    }

    class ToolBar : BrandDocumentElement
    {
        public ToolBar(string name) : base(name) { }

        public override bool AddElement(BrandDocumentElement element)
        {
            if (element is Option)
            {
                element.Parent = this;
                m_children.Add(element);
                return true;
            }

            return false;
        }
    }

    class Function : BrandDocumentElement
    {
        public Function(string name) : base(name) { }

        public override bool AddElement(BrandDocumentElement element)
        {
            if (element is Option)
            {
                element.Parent = this;
                m_children.Add(element);
                return true;
            }
            
            return false;
        }
    }

    class Image : BrandDocumentElement
    {
        public Image(string name) : base(name) { }

        public override bool AddElement(BrandDocumentElement element)
        {
            if (element is Option)
            {
                element.Parent = this;
                m_children.Add(element);
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Holds the options of the info section; BrandDocument keeps one instance, always named
    /// "info".
    /// </summary>
    class AppInfo : BrandDocumentElement
    {
        public AppInfo(string name) : base(name) { }

        public override bool AddElement(BrandDocumentElement element)
        {
            if (element is Option)
            {
                element.Parent = this;
                m_children.Add(element);
                return true;
            }
            return false;
        }
    }

    class ColorSet : BrandDocumentElement
    {
        public ColorSet(string name) : base(name) { }

        public override bool AddElement(BrandDocumentElement element)
        {
            if (element is Option)
            {
                element.Parent = this;
                m_children.Add(element);
                return true;
            }
            return false;
        }
    }

    class Option : BrandDocumentElement
    {
        private string m_value = string.Empty;

        public Option(string name, string value) : base (name) 
        {
            m_value = value;
        }

        /// <summary>
        /// Throws rather than returning false, so an option nested inside an option aborts reading
        /// that section.
        /// </summary>
        public override bool AddElement(BrandDocumentElement element)
        {
            throw (new Exception("Don't add anything to Option children!"));
        }

        /// <summary>
        /// Settable so UpdateOptionValue can change it in place; SaveXMLStructure writes the
        /// current value.
        /// </summary>
        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
    }

}
