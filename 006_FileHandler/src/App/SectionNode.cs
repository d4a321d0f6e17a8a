/*
 * Models one section node in a file tree, built from a name, a PackageConfig, a lock flag and a
 * flag string. The constructor seeds several booleans from SettingsReader and then lets ParseFlags
 * override them by matching the normalized flag string against tags from TagTable; it may also
 * pull a numeric index out of that string. Other members compute values from the node's place
 * among its parent's children: its Offset, whether it is selected, whether it holds a
 * PackageEntry, and a depth-first list of sections that have a provider. The rest are get/set
 * holders for resources attached after construction.
 */
using System;
using System.Collections.Generic;
 

using VFC.CommUtils;

using App;

using System.Data;
 

namespace App
{
    public class SectionNode : FileNode
    {
        private PackageConfig dataSource;

        /// <summary>
        /// Backs ChildNodes. It is a list separate from Children, which HasPackageEntry scans
        /// instead.
        /// </summary>
        private List<PackageEntry> packageNodes;

        private bool isLocked;

        private bool hasHeader;

        private bool hasFooter;

        private bool isVisible;

        private bool isEnabled;

        private bool isDefault;

        /// <summary>
        /// Filled only by ParseFlags, through NumberParser.TryParse, from what is left of the flag
        /// string after its tags are removed.
        /// </summary>
        private int index;

        private bool isExpanded;

        private List<ModuleDescriptor> calrilioTables;

        private DataSetTextSerializer variables;

        private Dictionary<int, TextResource> calrilioLanguages;

        private DataSetTextSerializer calrilioLanguageLinkFile;

        private DataSetTextSerializer infofile;

        private EncryptedStreamReader globalVariables;

        private EncryptedStreamReader globalScales;

        private DataSetTextSerializer calrilioDefineVdbFile;

        private AppIdFile calrilioMicroAppIdFile;

        public SectionNode(string name, PackageConfig config, bool locked, string flags)
        {
            // The header and visibility defaults are set before ParseFlags runs so that matching
            // tags in flags can overwrite them. The expanded state is set here and nothing in this
            // class derives it from the flags.
            packageNodes = new List<PackageEntry>();
            hasHeader = SettingsReader.GetValue(796) != 0;
            isVisible = SettingsReader.GetValue(800) != 0;
            Name = name;
            DataSource = config;
            IsExpanded = SettingsReader.GetValue(804) != 0;
            isLocked = locked;
            ParseFlags(flags);
        }

        /// <summary>
        /// Each check re-normalizes the current flags. The first three tags only set their own
        /// boolean. The fourth tag also reassigns flags, so later checks and the index parse see
        /// the shortened string.
        /// </summary>
        private void ParseFlags(string flags)
        {
            if (Validator.Matches(Fabric.Normalize(flags), TagTable.Get(1238)))
            {
                hasHeader = SettingsReader.GetValue(728) != 0;
            }
            if (Validator.Matches(Fabric.Normalize(flags), TagTable.Get(1257)))
            {
                hasFooter = SettingsReader.GetValue(732) != 0;
            }
            if (Validator.Matches(Fabric.Normalize(flags), TagTable.Get(1270)))
            {
                isVisible = SettingsReader.GetValue(736) != 0;
            }
            if (Validator.Matches(Fabric.Normalize(flags), TagTable.Get(1287)))
            {
                // The fourth tag is stripped first so that any trailing number can be parsed on
                // its own.
                flags = HolderZulu.Replace(Fabric.Normalize(flags), TagTable.Get(1287), "");
                isEnabled = SettingsReader.GetValue(740) != 0;
                if (Validator.Matches(Fabric.Normalize(flags), TagTable.Get(1298)))
                {
                    // The optional second tag is stripped as well, leaving only the index text for
                    // the parse below.
                    flags = HolderZulu.Replace(Fabric.Normalize(flags), TagTable.Get(1298), "");
                    isDefault = SettingsReader.GetValue(744) != 0;
                }
                // If the leftover text does not parse, isEnabled and isDefault are set again from
                // other settings. This replaces the values chosen just above.
                if (!NumberParser.TryParse(flags, ref index))
                {
                    isEnabled = SettingsReader.GetValue(748) != 0;
                    isDefault = SettingsReader.GetValue(752) != 0;
                }
            }
        }

        public override void Attach(FileNode node)
        {
            // The parent link is set before the node is added to the child list.
            node.Parent = this;
            Segment.Add(childNodes, node);
        }

        /// <summary>
        /// Returns one setting as soon as any child in Children is a PackageEntry, and another
        /// setting if none is. An empty Children list gives the second result.
        /// </summary>
        private bool HasPackageEntry()
        {
            foreach (FileNode item in Children)
            {
                if (item is PackageEntry)
                {
                    return SettingsReader.GetValue(756) != 0;
                }
            }
            return SettingsReader.GetValue(760) != 0;
        }

        /// <summary>
        /// Walks the tree depth-first in pre-order. Each node adds itself to the shared list before
        /// recursing into its SectionNode children, so a parent always comes before its
        /// descendants. Only nodes whose HasProvider is true are added, but every SectionNode child
        /// is still visited.
        /// </summary>
        public void CollectSections(ref List<SectionNode> sections)
        {
            if (HasProvider)
            {
                ListAdder.Add(sections, this);
            }
            foreach (SectionNode item in ListFilter.FindAll(Children, (FileNode node) => node is SectionNode))
            {
                item.CollectSections(ref sections);
            }
        }

        public int Count
        {
            get
            {
                // Starts from a setting. When a DataSource exists, NumberParser.TryParse gets
                // count by reference and may replace it with a number taken from
                // DataSource.SecondaryName.
                int count = SettingsReader.GetValue(764);
                if (DataSource != null)
                {
                    bool parsed = NumberParser.TryParse(DataSource.SecondaryName, ref count);
                }
                return count;
            }
        }

        public bool HasValueItem
        {
            get
            {
                return HasPackageEntry();
            }
        }

        public PackageConfig DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                dataSource = value;
            }
        }

        /// <summary>
        /// The setter replaces the whole list reference. HasValueItem does not look at this list;
        /// it checks Children.
        /// </summary>
        public List<PackageEntry> ChildNodes
        {
            get
            {
                return packageNodes;
            }
            set
            {
                packageNodes = value;
            }
        }

        public bool IsLocked
        {
            get
            {
                return isLocked;
            }
        }

        public bool HasFooter
        {
            get
            {
                return hasFooter;
            }
        }

        public bool HasHeader
        {
            get
            {
                return hasHeader;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
        }

        public bool IsDefault
        {
            get
            {
                return isDefault;
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
        }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
        }

        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;
            }
        }

        public int Offset
        {
            get
            {
                // Adds one step for each SectionNode sibling up to and including this node, then
                // stops. For example, as the third section under its parent, the result is the
                // base plus three steps. Other child types add nothing. If this node is not found
                // among Parent.Children, every section sibling is counted. With no parent, only
                // the base is returned.
                int offset = SettingsReader.GetValue(768);
                if (Parent != null)
                {
                    foreach (FileNode item in Parent.Children)
                    {
                        if (item is SectionNode)
                        {
                            offset += SettingsReader.GetValue(772);
                            if (item == this)
                            {
                                break;
                            }
                        }
                    }
                    return offset;
                }
                return offset;
            }
        }

        public bool IsSelected
        {
            get
            {
                // With no parent, the first setting is the result. Otherwise selected is
                // reassigned at every SectionNode sibling, choosing one setting for this node and
                // another for the rest. The value left after the loop is the one returned.
                bool selected = SettingsReader.GetValue(776) != 0;
                if (Parent != null)
                {
                    foreach (FileNode item in Parent.Children)
                    {
                        if (item is SectionNode)
                        {
                            if (item == this)
                            {
                                selected = SettingsReader.GetValue(780) != 0;
                            }
                            else
                            {
                                selected = SettingsReader.GetValue(784) != 0;
                            }
                        }
                    }
                    return selected;
                }
                return selected;
            }
        }

        /// <summary>
        /// This and the properties down to CALRILIOMicroAppIDFile are plain holders with no checks.
        /// Nothing in this class assigns them except through their setters.
        /// </summary>
        public List<ModuleDescriptor> CALRILIOTables
        {
            get
            {
                return calrilioTables;
            }
            set
            {
                calrilioTables = value;
            }
        }

        public DataSetTextSerializer Variables
        {
            get
            {
                return variables;
            }
            set
            {
                variables = value;
            }
        }

        public Dictionary<int, TextResource> CALRILIOLanguages
        {
            get
            {
                return calrilioLanguages;
            }
            set
            {
                calrilioLanguages = value;
            }
        }

        public DataSetTextSerializer CALRILIOLanguageLinkFile
        {
            get
            {
                return calrilioLanguageLinkFile;
            }
            set
            {
                calrilioLanguageLinkFile = value;
            }
        }

        public DataSetTextSerializer Infofile
        {
            get
            {
                return infofile;
            }
            set
            {
                infofile = value;
            }
        }

        public EncryptedStreamReader GlobalVariables
        {
            get
            {
                return globalVariables;
            }
            set
            {
                globalVariables = value;
            }
        }

        public EncryptedStreamReader GlobalScales
        {
            get
            {
                return globalScales;
            }
            set
            {
                globalScales = value;
            }
        }

        public DataSetTextSerializer CALRILIODefineVDBFile
        {
            get
            {
                return calrilioDefineVdbFile;
            }
            set
            {
                calrilioDefineVdbFile = value;
            }
        }

        public AppIdFile CALRILIOMicroAppIDFile
        {
            get
            {
                return calrilioMicroAppIdFile;
            }
            set
            {
                calrilioMicroAppIdFile = value;
            }
        }

        public bool HasProvider
        {
            get
            {
                // True when either HolderDahlia or FallbackProvider resolves something for this
                // node. CollectSections uses this to decide which nodes to gather.
                if (HolderDahlia.Resolve(this) != null || FallbackProvider.Resolve(this) != null)
                {
                    return SettingsReader.GetValue(788) != 0;
                }
                return SettingsReader.GetValue(792) != 0;
            }
        }

        public byte[] ProviderData
        {
            get
            {
                // HolderDahlia takes priority. FallbackProvider is tried only when HolderDahlia
                // resolves nothing. Each Resolve is called again before Serialize, and null is
                // returned when neither resolves.
                if (HolderDahlia.Resolve(this) != null)
                {
                    return HolderDahlia.Resolve(this).Serialize();
                }
                if (FallbackProvider.Resolve(this) != null)
                {
                    return FallbackProvider.Resolve(this).Serialize();
                }
                return null;
            }
        }
    }
}
