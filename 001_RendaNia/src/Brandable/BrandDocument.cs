/*
 * Loads a branding settings XML file from the application base directory into typed in-memory
 * lists, answers lookups of option values from those lists, and can write the lists back out as a
 * new file. A read runs LoadXMLDocument, then a per-mode set of section readers. Each reader finds
 * its section with an XPath and hands it to the recursive ProcessChildNodes, which builds elements
 * and options and appends them to the shared lists. A write runs InitializeXMLDocument, then
 * SaveXMLStructure, then Save, rebuilding the same section, element, options, option and value
 * nesting the reader expects. Both paths share the XmlDocument and the lists.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RendaNia.EventReporting;

namespace RendaNia.Branding
{
    public class BrandDocument
    {
        /// <summary>
        /// Selects which sections ReadSettingsFromFile loads: Live reads all six sections, while
        /// Loader and DCE read only windows and images.
        /// </summary>
        public enum BrandDocumentType { Live, Loader, DCE };
        private enum ListType { UNDEFINED, WINDOWS, TOOLBARS, FUNCTIONS, IMAGES, COLORSETS, APPINFO };
        /// <summary>
        /// The constructor builds m_filePath from this value once, so changing it later does not
        /// move the file that is read or saved.
        /// </summary>
        protected string m_baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        private const string m_fileName = "appconf.xml";
        private string m_filePath = string.Empty;
        /// <summary>
        /// These names are compared case-sensitively by ProcessChildNodes, IsElement and the writer
        /// alike, so changing one changes both the format that is accepted and the format that is
        /// produced.
        /// </summary>
        private const string m_rootNodeName = "application";
        private const string m_infoNodeName = "info";
        private const string m_windowsNodeName = "windows";
        private const string m_windowNodeName = "window";
        private const string m_toolbarsNodeName = "toolbars";
        private const string m_toolbarNodeName = "toolbar";
        private const string m_functionsNodeName = "functions";
        private const string m_functionNodeName = "function";
        private const string m_imagesNodeName = "images";
        private const string m_imageNodeName = "image";
        private const string m_colorSetsNodeName = "colorsets";
        private const string m_colorSetNodeName = "colorset";
        private const string m_optionsNodeName = "options";
        private const string m_optionNodeName = "option";
        private const string m_valueNodeName = "value";
        private const string m_nameAttributeName = "name";
        /// <summary>
        /// Set only when an info node is processed, so it stays null in Loader and DCE modes and
        /// when the info section is absent or empty.
        /// </summary>
        protected BrandDocumentElement m_appInfo;
        /// <summary>
        /// Each list grows as elements are read and is the source for SaveXMLStructure; nothing
        /// resets them, so reading twice adds a second copy of every element.
        /// </summary>
        protected List<BrandDocumentElement> m_windows = new List<BrandDocumentElement>();
        protected List<BrandDocumentElement> m_toolbars = new List<BrandDocumentElement>();
        protected List<BrandDocumentElement> m_functions = new List<BrandDocumentElement>();
        protected List<BrandDocumentElement> m_images = new List<BrandDocumentElement>();
        protected List<BrandDocumentElement> m_colorsets = new List<BrandDocumentElement>();
        /// <summary>
        /// LoadXMLDocument replaces this on each read; CreateNewBrandDocument builds on the empty
        /// document made in the constructor.
        /// </summary>
        private XmlDocument m_document;
        /// <summary>
        /// Whitelist for the name attribute of option nodes, matched exactly and case-sensitively
        /// by ValidateOptionAttributeName.
        /// </summary>
        private List<string> m_validNameAttributeValues;

        public BrandDocument()
        {
            // Joins the directory and file name by plain concatenation with a backslash separator.
            m_filePath = m_baseDirectory + @"\" + BrandDocument.m_fileName;
            this.InitializeValidAttributeNames();
            m_document = new XmlDocument();
        }

        private bool BrandDocumentFileExists()
        {
            return File.Exists(m_filePath);
        }


        /// <summary>
        /// Clearing before refilling means a repeat call leaves exactly this set rather than
        /// duplicates.
        /// </summary>
        private void InitializeValidAttributeNames()
        {
            if(m_validNameAttributeValues == null)
            {
                m_validNameAttributeValues = new List<string>();
            }
            else
            {
                m_validNameAttributeValues.Clear();
            }

            m_validNameAttributeValues.Add("icon");
            m_validNameAttributeValues.Add("title");
            m_validNameAttributeValues.Add("logo");
            m_validNameAttributeValues.Add("width");
            m_validNameAttributeValues.Add("height");
            m_validNameAttributeValues.Add("startmaximized");
            m_validNameAttributeValues.Add("text");
            m_validNameAttributeValues.Add("font");
            m_validNameAttributeValues.Add("show");
            m_validNameAttributeValues.Add("location");
            m_validNameAttributeValues.Add("tooltip");
            m_validNameAttributeValues.Add("color");
            m_validNameAttributeValues.Add("function");
            m_validNameAttributeValues.Add("menuitem");
            m_validNameAttributeValues.Add("vendor");
            m_validNameAttributeValues.Add("name");
            m_validNameAttributeValues.Add("version");
            m_validNameAttributeValues.Add("brand_ID");
            m_validNameAttributeValues.Add("update_URL");
            m_validNameAttributeValues.Add("update");
            m_validNameAttributeValues.Add("version_text");
        }

        /// <summary>
        /// Returns the first node the XPath matches anywhere in the document; a miss becomes an
        /// exception so each caller's catch reports it as a missing section.
        /// </summary>
        private XmlNode SelectNewCurrentNode(string xpath)
        {
            XmlNode node = m_document.SelectSingleNode(xpath);
            if(node == null)
            {
                throw (new Exception("Node not found."));
            }

            return node;
        }

        /// <summary>
        /// Live-mode read of every section. Each reader has its own try, so a missing or malformed
        /// section is logged under its own message key and the remaining sections still load;
        /// nothing is rethrown to the caller.
        /// </summary>
        private void ReadCALRILIOSettings()
        {
            try
            {
                this.ReadWindowSettings();
            }
            catch (Exception ex)
            {
                // The message key is resolved through App.TraceBuffer and the exception text is
                // localized before the error entry is recorded.
                App.Logger.Record(new App.LogEntry(App.TraceBuffer.FindValue("BRAND1") + App.TraceBuffer.Localize(ex.Message), App.LogEntry.EventType.Error));
            }

            try
            {
                this.ReadToolBarSettings();
            }
            catch (Exception ex)
            {
                App.Logger.Record(new App.LogEntry(App.TraceBuffer.FindValue("BRAND2") + App.TraceBuffer.Localize(ex.Message), App.LogEntry.EventType.Error));
            }

            try
            {
                this.ReadFunctionSettings();
            }
            catch (Exception ex)
            {
                App.Logger.Record(new App.LogEntry(App.TraceBuffer.FindValue("BRAND3") + App.TraceBuffer.Localize(ex.Message), App.LogEntry.EventType.Error));
            }

            try
            {
                this.ReadImageSettings();
            }
            catch (Exception ex)
            {
                App.Logger.Record(new App.LogEntry(App.TraceBuffer.FindValue("BRAND4") + App.TraceBuffer.Localize(ex.Message), App.LogEntry.EventType.Error));
            }

            try
            {
                this.ReadColorSetSettings();
            }
            catch (Exception ex)
            {
                App.Logger.Record(new App.LogEntry(App.TraceBuffer.FindValue("BRAND5") + App.TraceBuffer.Localize(ex.Message), App.LogEntry.EventType.Error));
            }

            try
            {
                this.ReadAppInfo();
            }
            catch (Exception ex)
            {
                App.Logger.Record(new App.LogEntry(App.TraceBuffer.FindValue("BRAND7") + App.TraceBuffer.Localize(ex.Message), App.LogEntry.EventType.Error));
            }
        }

        /// <summary>
        /// Loader-mode read limited to windows and images, logged the same way as the Live reader.
        /// </summary>
        private void ReadSUTSettings()
        {
            try
            {
                this.ReadWindowSettings();
            }
            catch (Exception ex)
            {
                App.Logger.Record(new App.LogEntry(App.TraceBuffer.FindValue("BRAND1") + App.TraceBuffer.Localize(ex.Message), App.LogEntry.EventType.Error));
            }

            try
            {
                this.ReadImageSettings();
            }
            catch (Exception ex)
            {
                App.Logger.Record(new App.LogEntry(App.TraceBuffer.FindValue("BRAND4") + App.TraceBuffer.Localize(ex.Message), App.LogEntry.EventType.Error));
            }
        }

        /// <summary>
        /// DCE-mode read of the same two sections, with the same log keys as the Loader reader.
        /// </summary>
        private void ReadDCESettings()
        {
            try
            {
                this.ReadWindowSettings();
            }
            catch (Exception ex)
            {
                App.Logger.Record(new App.LogEntry(App.TraceBuffer.FindValue("BRAND1") + App.TraceBuffer.Localize(ex.Message), App.LogEntry.EventType.Error));
            }

            try
            {
                this.ReadImageSettings();
            }
            catch (Exception ex)
            {
                App.Logger.Record(new App.LogEntry(App.TraceBuffer.FindValue("BRAND4") + App.TraceBuffer.Localize(ex.Message), App.LogEntry.EventType.Error));
            }
        }

        /// <summary>
        /// Opens the file read-only while letting other processes keep reading and writing it. A
        /// null XmlResolver stops the parser from fetching external resources such as DTDs. Any
        /// failure, including a missing file, is rethrown with the cause's message appended.
        /// </summary>
        private void LoadXMLDocument()
        {
            try
            {
                FileStream input = new FileStream(m_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite );
                m_document = new XmlDocument();
                m_document.XmlResolver = null;
                m_document.Load(input);
                input.Close();
            }
            catch(Exception ex)
            {
                throw(new Exception("Failed to load XML document. " + ex.Message));
            }
        }

        /// <summary>
        /// True only when the root element's name attribute equals the argument exactly; a missing
        /// attribute ends in the wrapped exception.
        /// </summary>
        private bool CheckApplicability(string name)
        {
            try
            {
                XmlNode root = m_document.DocumentElement;
                return root.Attributes["name"].Value.Equals(name);
            }
            catch (Exception ex)
            {
                throw(new Exception("Failed to check brand document applicability. " + ex.Message));
            }
        }

        /// <summary>
        /// The section readers share one pattern: locate the first matching section, throw if it is
        /// absent, and walk it only when it has children, so an empty section adds nothing to its
        /// list.
        /// </summary>
        private void ReadWindowSettings()
        {
            try
            {
                string xpath = "//windows";
                XmlNode currentNode = this.SelectNewCurrentNode(xpath);

                if (currentNode.HasChildNodes)
                {
                    this.ProcessChildNodes(null, currentNode, BrandDocument.ListType.WINDOWS);
                }

            }
            catch (Exception ex)
            {
                throw(new Exception("Failed to read window settings. " + ex.Message));
            }
        }

        /// <summary>
        /// The walk starts at the info node itself, so the info case in ProcessChildNodes creates
        /// the AppInfo; an info node with no children is never walked and leaves m_appInfo null.
        /// </summary>
        private void ReadAppInfo()
        {
            try
            {
                string xpath = "//info";
                XmlNode currentNode = this.SelectNewCurrentNode(xpath);

                if (currentNode.HasChildNodes)
                {
                    this.ProcessChildNodes(null, currentNode, BrandDocument.ListType.APPINFO);
                }

            }
            catch (Exception ex)
            {
                throw (new Exception("Failed to read application info. " + ex.Message));
            }
        }

        private void ReadToolBarSettings()
        {
            try
            {
                string xpath = "//toolbars";
                XmlNode currentNode = this.SelectNewCurrentNode(xpath);

                if (currentNode.HasChildNodes)
                {
                    this.ProcessChildNodes(null, currentNode, BrandDocument.ListType.TOOLBARS);
                }

            }
            catch (Exception ex)
            {
                throw (new Exception("Failed to read window settings. " + ex.Message));
            }
        }

        private void ReadFunctionSettings()
        {
            try
            {
                string xpath = "//functions";
                XmlNode currentNode = this.SelectNewCurrentNode(xpath);

                if (currentNode.HasChildNodes)
                {
                    this.ProcessChildNodes(null, currentNode, BrandDocument.ListType.FUNCTIONS);
                }

            }
            catch (Exception ex)
            {
                throw (new Exception("Failed to read function settings. " + ex.Message));
            }

        }

        private void ReadImageSettings()
        {
            try
            {
                string xpath = "//images";
                XmlNode currentNode = this.SelectNewCurrentNode(xpath);

                if (currentNode.HasChildNodes)
                {
                    this.ProcessChildNodes(null, currentNode, BrandDocument.ListType.IMAGES);
                }

            }
            catch (Exception ex)
            {
                throw (new Exception("Failed to read image settings. " + ex.Message));
            }
        }

        private void ReadColorSetSettings()
        {
            try
            {
                string xpath = "//colorsets";
                XmlNode currentNode = this.SelectNewCurrentNode(xpath);

                if (currentNode.HasChildNodes)
                {
                    this.ProcessChildNodes(null, currentNode, BrandDocument.ListType.COLORSETS); 
                }

            }
            catch (Exception ex)
            {
                throw (new Exception("Failed to read color set settings. " + ex.Message));
            }
        }

        /// <summary>
        /// Recursive walk that turns XML elements into BrandDocumentElement objects. Root, section
        /// and options nodes create nothing and pass the inherited parent down. Window, toolbar,
        /// function, image and colorset nodes create an element, add it to their list and become
        /// the parent for their subtree. Option nodes become Options attached to that parent. Only
        /// children accepted by IsElement are visited; value nodes are read separately by
        /// GetOptionValue.
        /// </summary>
        private void ProcessChildNodes(BrandDocumentElement parent, XmlNode node, BrandDocument.ListType listType)
        {
            BrandDocumentElement myParent = null;

            string attributeValue = string.Empty;
            string nodeName = node.Name;

            // Every node that is not a container must carry a name attribute; when it is absent
            // the indexer yields null, reading Value throws, and the current section stops. Option
            // names are also checked against the whitelist.
            if(!nodeName.Equals(BrandDocument.m_rootNodeName) && !nodeName.Equals(BrandDocument.m_windowsNodeName) && !nodeName.Equals(BrandDocument.m_toolbarsNodeName) && !nodeName.Equals(BrandDocument.m_functionsNodeName) && !nodeName.Equals(BrandDocument.m_imagesNodeName) && !nodeName.Equals(BrandDocument.m_optionsNodeName) && !nodeName.Equals(BrandDocument.m_colorSetsNodeName) && !nodeName.Equals(BrandDocument.m_infoNodeName))
            {
                if(nodeName.Equals(BrandDocument.m_optionNodeName))
                {
                    attributeValue = node.Attributes[BrandDocument.m_nameAttributeName].Value;
                    this.ValidateOptionAttributeName(attributeValue);
                }
                else
                {
                    attributeValue = node.Attributes[BrandDocument.m_nameAttributeName].Value;
                }
            }

            switch (nodeName)
            {
                case BrandDocument.m_infoNodeName:
                    // The AppInfo is always named "info", which is why GetOptionValue swaps the
                    // element name for the category on info lookups.
                    m_appInfo = new AppInfo(BrandDocument.m_infoNodeName);
                    myParent = m_appInfo;
                    break;
                case BrandDocument.m_windowNodeName:
                    Window window = new Window(attributeValue);
                    m_windows.Add(window);
                    myParent = window as BrandDocumentElement;
                    break;
                case BrandDocument.m_toolbarNodeName:
                    ToolBar toolbar = new ToolBar(attributeValue);
                    m_toolbars.Add(toolbar);
                    myParent = toolbar as BrandDocumentElement;
                    break;
                case BrandDocument.m_functionNodeName:
                    Function function = new Function(attributeValue);
                    m_functions.Add(function);
                    myParent = function as BrandDocumentElement;
                    break;
                case BrandDocument.m_imageNodeName:
                    Image image = new Image(attributeValue);
                    m_images.Add(image);
                    myParent = image as BrandDocumentElement;
                    break;
                case BrandDocument.m_colorSetNodeName:
                    ColorSet colorSet = new ColorSet(attributeValue);
                    m_colorsets.Add(colorSet);
                    myParent = colorSet as BrandDocumentElement;
                    break;
                case BrandDocument.m_optionNodeName:
                    // An option needs an element above it: with a null parent, such as an option
                    // directly under a section, this call throws, and with an Option as parent,
                    // Option.AddElement throws. GetOptionValue runs first, so a bad value node
                    // aborts before anything is attached.
                    Option option = new Option(attributeValue, this.GetOptionValue(node));
                    parent.AddElement(option);
                    myParent = option as BrandDocumentElement;
                    break;
                case BrandDocument.m_rootNodeName:
                case BrandDocument.m_windowsNodeName:
                case BrandDocument.m_toolbarsNodeName:
                case BrandDocument.m_functionsNodeName:
                case BrandDocument.m_imagesNodeName:
                case BrandDocument.m_optionsNodeName:
                case BrandDocument.m_colorSetsNodeName:
                    break;
                default:
                    throw (new Exception("Unidentified node name detected in brand document."));
            }

            // myParent stays null for container nodes, so the inherited parent passes through. For
            // window > options > option, the options node keeps the Window as parent and the
            // option lands in the window's children.
            if (node.HasChildNodes)
            {
                if (myParent != null)
                {
                    parent = myParent;
                }

                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (this.IsElement(childNode))
                    {
                        this.ProcessChildNodes(parent, childNode, listType);
                    }
                }
            }
        }

        /// <summary>
        /// Returns quietly when the name is on the whitelist and throws otherwise; the catch
        /// rethrows with only the message text, not the original exception.
        /// </summary>
        private void ValidateOptionAttributeName(string attribValue)
        {
            try
            {
                foreach (string s in m_validNameAttributeValues)
                {
                    if (s.Equals(attribValue))
                    {
                        return;
                    }
                }

                throw(new Exception("Invalid name attribute value '" + attribValue + "' detected in option node."));
            }
            catch (Exception ex)
            {
                throw(new Exception(ex.Message));
            }
        }

        /// <summary>
        /// Only the first child of an option is examined: it must be a value element, whose
        /// InnerText is returned, and any other first child, a comment included, throws. An option
        /// with no children throws as well. For example, &lt;option
        /// name="title"&gt;&lt;value&gt;Main&lt;/value&gt;&lt;/option&gt; yields "Main".
        /// </summary>
        private string GetOptionValue(XmlNode optionNode)
        {
            if (optionNode.HasChildNodes)
            {
                foreach (XmlNode child in optionNode.ChildNodes)
                {
                    if (child.Name.Equals(BrandDocument.m_valueNodeName))
                    {
                        return(child.InnerText);
                    }

                    throw(new Exception("Invalid node name detected inside option node."));
                }
            }
            else
            {
                throw(new Exception("Value node missing from the Option node."));
            }

            return string.Empty;
        }

        /// <summary>
        /// Decides which children the walk descends into. It lists the singular and plural form of
        /// each section plus options and option, so info, value, comments and text nodes are never
        /// visited.
        /// </summary>
        private bool IsElement(XmlNode node)
        {
            try
            {
                switch (node.Name)
                {
                    case BrandDocument.m_windowsNodeName:
                        return true;
                    case BrandDocument.m_windowNodeName:
                        return true;
                    case BrandDocument.m_toolbarsNodeName:
                        return true;
                    case BrandDocument.m_toolbarNodeName:
                        return true;
                    case BrandDocument.m_functionsNodeName:
                        return true;
                    case BrandDocument.m_functionNodeName:
                        return true;
                    case BrandDocument.m_imagesNodeName:
                        return true;
                    case BrandDocument.m_imageNodeName:
                        return true;
                    case BrandDocument.m_colorSetsNodeName:
                        return true;
                    case BrandDocument.m_colorSetNodeName:
                        return true;
                    case BrandDocument.m_optionsNodeName:
                        return true;
                    case BrandDocument.m_optionNodeName:
                        return true;
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                throw(new Exception("Failed to check that node contains element data. " + ex.Message));
            }
        }

        /// <summary>
        /// Builds an empty skeleton: an XML declaration, then the comment, then an empty
        /// application root. DocumentElement is still null when the comment is inserted, so
        /// InsertBefore appends it after the declaration, and the root is appended last. m_document
        /// must not already have a root, since a document can hold only one.
        /// </summary>
        private void InitializeXMLDocument(string rootComment)
        {
            try
            {
                XmlNode pi = m_document.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                m_document.AppendChild(pi);

                XmlElement node = m_document.CreateElement(BrandDocument.m_rootNodeName);
                XmlComment comment = m_document.CreateComment(rootComment);

                XmlElement root = m_document.DocumentElement;
                m_document.InsertBefore(comment, root);

                m_document.AppendChild(node);
            }
            catch (Exception ex)
            {
                throw(new Exception("Failed to initialize XML document. Reason: " + ex.Message));
            }
        }

        /// <summary>
        /// Writes a section under the root only for non-empty lists, in the order windows,
        /// toolbars, functions, images, colorsets; the AppInfo is not written. Each section is
        /// found again by XPath right after it is appended, and the XPath returns that new node
        /// because the fresh document has no other section of that name.
        /// </summary>
        private void SaveXMLStructure()
        {
            XmlNode root = m_document.DocumentElement;
            XmlElement elemSection = null;
            XmlNode newParent = null;

            string xpath = string.Empty;

            //WINDOWS
            if (m_windows.Count > 0)
            {
                elemSection = m_document.CreateElement(BrandDocument.m_windowsNodeName);
                root.AppendChild(elemSection);

                xpath = "//windows";
                newParent = this.SelectNewCurrentNode(xpath);

                this.AddChildNodesToParent(newParent, m_windows);
            }

            //TOOLBARS
            if (m_toolbars.Count > 0)
            {
                elemSection = m_document.CreateElement(BrandDocument.m_toolbarsNodeName);
                root.AppendChild(elemSection);

                xpath = "//toolbars";
                newParent = this.SelectNewCurrentNode(xpath);

                this.AddChildNodesToParent(newParent, m_toolbars);
            }

            //FUNCTIONS
            if (m_functions.Count > 0)
            {
                elemSection = m_document.CreateElement(BrandDocument.m_functionsNodeName);
                root.AppendChild(elemSection);

                xpath = "//functions";
                newParent = this.SelectNewCurrentNode(xpath);

                this.AddChildNodesToParent(newParent, m_functions);
            }

            //IMAGES
            if (m_images.Count > 0)
            {
                elemSection = m_document.CreateElement(BrandDocument.m_imagesNodeName);
                root.AppendChild(elemSection);

                xpath = "//images";
                newParent = this.SelectNewCurrentNode(xpath);

                this.AddChildNodesToParent(newParent, m_images);
            }

            //COLORSETS
            if (m_colorsets.Count > 0)
            {
                elemSection = m_document.CreateElement(BrandDocument.m_colorSetsNodeName);
                root.AppendChild(elemSection);

                xpath = "//colorsets";
                newParent = this.SelectNewCurrentNode(xpath);

                this.AddChildNodesToParent(newParent, m_colorsets);
            }
        }

        /// <summary>
        /// Writes each element as a node named for its runtime type, with a name attribute; an
        /// Option also gets a value child holding its text. An element with children gets an
        /// options wrapper, and the method recurses into it, producing window &gt; options &gt;
        /// option &gt; value, the nesting ProcessChildNodes reads back. For a type not matched
        /// below, typeName stays empty, CreateElement rejects the empty name, and the save ends
        /// with the wrapped exception.
        /// </summary>
        private void AddChildNodesToParent(XmlNode parent, List<BrandDocumentElement> childElements)
        {
            try
            {
                foreach (BrandDocumentElement element in childElements)
                {
                    XmlElement childNode = null;

                    string typeName = string.Empty;
                    if (element is Window)
                    {
                        typeName = BrandDocument.m_windowNodeName;
                    }
                    else if (element is ToolBar)
                    {
                        typeName = BrandDocument.m_toolbarNodeName;
                    }
                    else if (element is Function)
                    {
                        typeName = BrandDocument.m_functionNodeName;
                    }
                    else if (element is Image)
                    {
                        typeName = BrandDocument.m_imageNodeName;
                    }
                    else if (element is ColorSet)
                    {
                        typeName = BrandDocument.m_colorSetNodeName;
                    }
                    else if (element is Option)
                    {
                        typeName = BrandDocument.m_optionNodeName;
                    }

                    childNode = m_document.CreateElement(typeName);
                    childNode.SetAttribute(BrandDocument.m_nameAttributeName, element.Name);

                    if (typeName.Equals(BrandDocument.m_optionNodeName))
                    {
                        // <option name="Title">
                        //      <value>asas</value>
                        // </option>
                        XmlElement valElement = m_document.CreateElement(BrandDocument.m_valueNodeName);
                        XmlText valueText = m_document.CreateTextNode(((Option)element).Value);
                        valElement.AppendChild(valueText);
                        childNode.AppendChild(valElement);
                    }

                    parent.AppendChild(childNode);

                    if (element.Children.Count > 0)
                    {
                        XmlElement optionsElement = m_document.CreateElement(BrandDocument.m_optionsNodeName);
                        childNode.AppendChild(optionsElement);

                        this.AddChildNodesToParent(optionsElement, element.Children);
                    }

                }
            }
            catch (Exception ex)
            {
                throw (new Exception("Failed to add child nodes to parent. Reason: " + ex.Message));
            }
        }

        /// <summary>
        /// Splits on the first and last underscore and lower-cases the parts. For example,
        /// "window_main_title" has first index 6 and last index 11, giving category "window",
        /// element Substring(7, 4) = "main" and option Substring(12, 5) = "title"; any underscores
        /// in the middle stay in the element name. For the image category, everything after the
        /// first underscore is the element and optionName is left as passed, so "image_splash"
        /// gives "splash". With no underscore, or only one for another category, a Substring length
        /// goes negative and the wrapped exception is thrown.
        /// </summary>
        public void ParseElementVariables(string definition, ref string category, ref string elementName, ref string optionName)
        {
            try
            {
                int firstIndex = definition.IndexOf('_');
                int lastIndex = definition.LastIndexOf('_');

                category = definition.Substring(0, firstIndex).ToLower();
                if (!category.Equals(BrandDocument.m_imageNodeName))
                {
                    elementName = definition.Substring(firstIndex + 1, lastIndex - firstIndex - 1).ToLower();
                    optionName = definition.Substring(lastIndex + 1, definition.Length - lastIndex - 1).ToLower();
                }
                else
                {
                    elementName = definition.Substring(firstIndex + 1, definition.Length - firstIndex - 1).ToLower();
                }
            }
            catch (Exception ex)
            {
                throw (new Exception("Failed to parse image variables from the definition. " + ex.Message));
            }
        }

        /// <summary>
        /// Looks up an option of the info element; GetOptionValue replaces the empty element name.
        /// </summary>
        public string GetApplicationInfo(string infoName)
        {
            return(this.GetOptionValue(m_infoNodeName, "", infoName));
        }

        /// <summary>
        /// Returns the value of the first option, matched ignoring case, inside the first element
        /// whose name matches exactly, or an empty string when either is absent. Only window,
        /// function, image and info are accepted; toolbar and colorset throw as unidentified.
        /// Category and element matching is case-sensitive, so the lower-cased output of
        /// ParseElementVariables matches only lower-case names in the file.
        /// </summary>
        public string GetOptionValue(string category, string elementName, string optionName)
        {
            try
            {
                string ret = string.Empty;
                List<BrandDocumentElement> cat = null;

                switch (category)
                {
                    case m_windowNodeName:
                        cat = m_windows;
                        break;
                    case m_functionNodeName:
                        cat = m_functions;
                        break;
                    case m_imageNodeName:
                        cat = m_images;
                        break;
                    case m_infoNodeName:
                        // The single AppInfo is wrapped in a list; if it was never read, the null
                        // entry makes the Name access throw, which is reported as a failed lookup.
                        cat = new List<BrandDocumentElement>();
                        cat.Add(m_appInfo);
                        elementName = category;
                        break;
                    default:
                        throw (new Exception("Unidentified category " + category + " detected."));
                }

                foreach (BrandDocumentElement element in cat)
                {
                    if (element.Name.Equals(elementName))
                    {
                        foreach (BrandDocumentElement e in element.Children)
                        {
                            if (e.Name.ToLower().Equals(optionName.ToLower()))
                            {
                                // The cast holds because container elements accept only Option
                                // children.
                                ret = ((Option)e).Value;
                                break;
                            }
                        }
                        break;
                    }
                }

                return ret;
            }
            catch (Exception ex)
            {
                throw (new Exception("Failed to get option value. " + ex.Message));
            }
        }

        public void ReadSettingsFromFile(BrandDocument.BrandDocumentType type)
        {
            try
            {
                // A load failure skips every section reader and is rethrown, whereas section
                // failures inside the mode readers are only logged. A type value outside the three
                // cases loads the file but reads nothing.
                this.LoadXMLDocument();

                switch (type)
                {
                    case BrandDocument.BrandDocumentType.Live:
                        this.ReadCALRILIOSettings();
                        break;
                    case BrandDocument.BrandDocumentType.Loader:
                        this.ReadSUTSettings();
                        break;
                    case BrandDocument.BrandDocumentType.DCE:
                        this.ReadDCESettings();
                        break;
                }
            }
            catch (Exception ex)
            {
                throw (new Exception("Failed to read settings from brand document. " + ex.Message));
            }
        }

        /// <summary>
        /// Writes the current lists to m_filePath, replacing any existing file. It needs an
        /// instance that has not read a file, because a loaded document already has a root and
        /// initialization would fail.
        /// </summary>
        public void CreateNewBrandDocument(string rootComment)
        {
            try
            {
                this.InitializeXMLDocument(rootComment);
                this.SaveXMLStructure();

                if (m_document != null)
                {
                    m_document.Save(m_filePath);
                }
            }
            catch (Exception ex)
            {
                throw(new Exception("Failed to create new default settings. " + ex.Message));
            }
        }

        public bool FileExists
        {
            // Checks the disk on each access rather than caching the result.
            get { return this.BrandDocumentFileExists(); }
        }

        public List<BrandDocumentElement> ToolBars
        {
            // Returns the list itself, so changes made through it change what SaveXMLStructure
            // writes.
            get { return m_toolbars; }
        }

        public string FilePath
        {
            get { 
                return m_filePath; 
            }
        }
    }
}
