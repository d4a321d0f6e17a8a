using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace App
{
    /// <summary>
    /// Holds the select and deselect lists and three flags read by LoadFile; Apply relies on them,
    /// so LoadFile must run first. Without it the lists stay empty and the flags stay false, and
    /// Apply only runs the locked-node checks in ApplyDefaults.
    /// </summary>
    internal class ConfigLoader
    {
        private IRuntimeOptions options;
        private bool deselectFirst;
        private bool allowDeviations;
        private bool applyDefaults;
        private List<string[]> deselectList = new List<string[]>();
        private List<string[]> selectList = new List<string[]>();

        public ConfigLoader(IRuntimeOptions options)
        {
            this.options = options;
        }

        /// <summary>
        /// Defaults always run before selections. The order of the select and deselect passes comes
        /// from the order their keys appeared in the selection section. Any exception is logged
        /// here and not rethrown, so one unmatched path skips every later entry and pass.
        /// </summary>
        public void Apply(LoadRequest request)
        {
            try
            {
                // The deviation checks in ApplyDefaults see the state before either list is
                // applied. Changes made by the select and deselect passes are therefore never
                // checked against locked or non-editable nodes.
                ApplyDefaults(request.Root);
                // Whichever pass runs second wins for nodes named in both lists.
                if (deselectFirst)
                {
                    ApplyDeselections(request);
                    ApplySelections(request);
                }
                else
                {
                    ApplySelections(request);
                    ApplyDeselections(request);
                }
            }
            catch (Exception ex)
            {
                // The message is the lookup text joined with the exception message, logged as a
                // single entry.
                Logger.Dispatch(new LogEntry(string.Concat(TraceBuffer.FindValue(StringLookup.Get(5999)), TraceBuffer.Localize(ex.Message)), (LogEntry.EventType)ValueLookup.Get(1172)));
            }
        }

        /// <summary>
        /// Entries arrive sorted by descending segment count, so entries with fewer segments run
        /// later and can overwrite deeper ones. List.Sort is not stable, so entries of equal length
        /// may not keep their file order.
        /// </summary>
        private void ApplySelections(LoadRequest request)
        {
            Log(StringLookup.Get(6018));
            foreach (string[] entry in selectList)
            {
                string[] path = StripWildcard(entry);
                // An entry that is only the wildcard strips to an empty path and applies to every
                // node below the root.
                if (path.Length == 0)
                {
                    SetChildrenChecked(request.Root, ValueLookup.Get(1176) != 0);
                    continue;
                }
                List<ConfigNode> nodes = FindNodes(request.Root, path);
                // A path that matches nothing aborts the whole Apply through the catch there. It
                // is not skipped.
                if (nodes.Count == 0)
                {
                    throw new Exception(string.Concat(StringLookup.Get(6055), JoinPath(path)));
                }
                foreach (ConfigNode node in nodes)
                {
                    // A wildcard-terminated entry changes only the descendants of each matched
                    // node. The matched node itself keeps its state.
                    if (EndsWithWildcard(entry))
                    {
                        SetChildrenChecked(node, ValueLookup.Get(1180) != 0);
                    }
                    else
                    {
                        Log(string.Concat(StringLookup.Get(6102), ((ConfigItem)node).FullPath, StringLookup.Get(6131)));
                        node.IsChecked = ValueLookup.Get(1184) != 0;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors ApplySelections for the deselect list, with the same empty-path, no-match and
        /// wildcard rules.
        /// </summary>
        private void ApplyDeselections(LoadRequest request)
        {
            Log(StringLookup.Get(6152));
            foreach (string[] entry in deselectList)
            {
                string[] path = StripWildcard(entry);
                if (path.Length == 0)
                {
                    SetChildrenChecked(request.Root, ValueLookup.Get(1188) != 0);
                    continue;
                }
                List<ConfigNode> nodes = FindNodes(request.Root, path);
                if (nodes.Count == 0)
                {
                    throw new Exception(string.Concat(StringLookup.Get(6055), JoinPath(path)));
                }
                foreach (ConfigNode node in nodes)
                {
                    if (EndsWithWildcard(entry))
                    {
                        SetChildrenChecked(node, ValueLookup.Get(1192) != 0);
                    }
                    else
                    {
                        Log(string.Concat(StringLookup.Get(6102), ((ConfigItem)node).FullPath, StringLookup.Get(6189)));
                        node.IsChecked = ValueLookup.Get(1196) != 0;
                    }
                }
            }
        }

        /// <summary>
        /// Recursively assigns the state to the whole subtree below the node, logging each child.
        /// Children that are not ConfigNode are skipped and their subtrees are not visited. The
        /// node passed in is never changed here.
        /// </summary>
        private void SetChildrenChecked(ConfigNode node, bool isChecked)
        {
            foreach (ConfigItem child in ((ConfigItem)node).Children)
            {
                if (child is ConfigNode)
                {
                    ((ConfigNode)child).IsChecked = isChecked;
                    if (isChecked)
                    {
                        Log(string.Concat(StringLookup.Get(6102), child.FullPath, StringLookup.Get(6131)));
                    }
                    else
                    {
                        Log(string.Concat(StringLookup.Get(6102), child.FullPath, StringLookup.Get(6189)));
                    }
                    SetChildrenChecked((ConfigNode)child, isChecked);
                }
            }
        }

        /// <summary>
        /// Only the direct children of the root are visited. Deeper nodes change only through
        /// SetChildrenChecked and are never deviation-checked.
        /// </summary>
        private void ApplyDefaults(ConfigNode root)
        {
            if (applyDefaults)
            {
                Log(StringLookup.Get(6210));
            }
            // The deviation checks below run for every top-level node even when applyDefaults is
            // off, against whatever state the node already has.
            foreach (ConfigItem child in ((ConfigItem)root).Children)
            {
                if (child is ConfigNode)
                {
                    ConfigNode node = (ConfigNode)child;
                    // A fixed state takes precedence over DefaultChecked, and the node's whole
                    // subtree follows it.
                    if (applyDefaults)
                    {
                        if (node.HasFixedState)
                        {
                            if (node.FixedState)
                            {
                                node.IsChecked = ValueLookup.Get(1200) != 0;
                                Log(string.Concat(StringLookup.Get(6102), ((ConfigItem)node).FullPath, StringLookup.Get(6131)));
                                SetChildrenChecked(node, ValueLookup.Get(1204) != 0);
                            }
                            else
                            {
                                node.IsChecked = ValueLookup.Get(1208) != 0;
                                Log(string.Concat(StringLookup.Get(6102), ((ConfigItem)node).FullPath, StringLookup.Get(6189)));
                                SetChildrenChecked(node, ValueLookup.Get(1212) != 0);
                            }
                        }
                        else
                        {
                            node.IsChecked = node.DefaultChecked;
                            if (node.DefaultChecked)
                            {
                                Log(string.Concat(StringLookup.Get(6102), ((ConfigItem)node).FullPath, StringLookup.Get(6131)));
                            }
                            else
                            {
                                Log(string.Concat(StringLookup.Get(6102), ((ConfigItem)node).FullPath, StringLookup.Get(6189)));
                            }
                            SetChildrenChecked(node, node.DefaultChecked);
                        }
                    }
                    // A top-level node whose state differs from DefaultChecked and is not editable
                    // or is locked gets a warning when deviations are allowed. Otherwise it
                    // throws, which ends Apply before any selection runs.
                    if (node.IsChecked)
                    {
                        if (!node.DefaultChecked)
                        {
                            if (!node.IsEditable || node.IsLocked)
                            {
                                if (allowDeviations)
                                {
                                    Logger.Dispatch(new LogEntry(TraceBuffer.FindValue(StringLookup.Get(6267)).Replace(StringLookup.Get(6286), ((ConfigItem)node).FullPath), (LogEntry.EventType)ValueLookup.Get(1216)));
                                }
                                else
                                {
                                    throw new Exception(string.Concat(StringLookup.Get(6299), ((ConfigItem)node).FullPath, StringLookup.Get(6336)));
                                }
                            }
                        }
                    }
                    if (!node.IsChecked)
                    {
                        if (node.DefaultChecked)
                        {
                            if (!node.IsEditable || node.IsLocked)
                            {
                                if (allowDeviations)
                                {
                                    Logger.Dispatch(new LogEntry(TraceBuffer.FindValue(StringLookup.Get(6365)).Replace(StringLookup.Get(6286), ((ConfigItem)node).FullPath), (LogEntry.EventType)ValueLookup.Get(1220)));
                                }
                                else
                                {
                                    throw new Exception(string.Concat(StringLookup.Get(6384), ((ConfigItem)node).FullPath, StringLookup.Get(6417)));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the topmost nodes whose path matches. Once a node matches, its subtree is not
        /// searched, so nested matches below it are not returned. The start node itself is tested
        /// too.
        /// </summary>
        private List<ConfigNode> FindNodes(ConfigNode node, string[] path)
        {
            List<ConfigNode> result = new List<ConfigNode>();
            char[] separators = new char[ValueLookup.Get(1224)];
            separators[ValueLookup.Get(1228)] = (char)ValueLookup.Get(1232);
            separators[ValueLookup.Get(1236)] = (char)ValueLookup.Get(1240);
            // The node path is lowercased here, and LoadFile lowercases the patterns, so matching
            // ignores case.
            string[] nodePath = ((ConfigItem)node).FullPath.ToLower().Split(separators, (StringSplitOptions)ValueLookup.Get(1244));
            if (PathMatches(nodePath, path))
            {
                result.Add(node);
            }
            else
            {
                foreach (ConfigItem child in ((ConfigItem)node).Children)
                {
                    if (child is ConfigNode)
                    {
                        List<ConfigNode> found = FindNodes((ConfigNode)child, path);
                        result.AddRange(found);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Segment counts must be equal before any segment is compared, so a pattern never matches
        /// a deeper or shallower node.
        /// </summary>
        private bool PathMatches(string[] nodeSegments, string[] patternSegments)
        {
            if (patternSegments.Length != nodeSegments.Length)
            {
                return ValueLookup.Get(1248) != 0;
            }
            for (int i = ValueLookup.Get(1252); i < patternSegments.Length; i += ValueLookup.Get(1268))
            {
                int index = patternSegments[i].IndexOf((char)ValueLookup.Get(1256));
                string pattern = patternSegments[i];
                string segment = nodeSegments[i];
                // A pattern segment containing the marker character is compared only up to it. For
                // example, a pattern segment "ab" plus the marker matches node segments "ab" and
                // "abcd". The node segment is cut at the same index only when it is longer, so a
                // shorter node segment never equals the prefix.
                if (index >= ValueLookup.Get(1260))
                {
                    pattern = patternSegments[i].Remove(index);
                    if (nodeSegments[i].Length > index)
                    {
                        segment = nodeSegments[i].Remove(index);
                    }
                }
                if (pattern != segment)
                {
                    return ValueLookup.Get(1264) != 0;
                }
            }
            return ValueLookup.Get(1272) != 0;
        }

        /// <summary>
        /// Reports whether the last segment is exactly the wildcard token. A token embedded in a
        /// longer segment does not count.
        /// </summary>
        private bool EndsWithWildcard(string[] path)
        {
            if (path.Length > ValueLookup.Get(1276))
            {
                if (path[path.Length - ValueLookup.Get(1280)] == StringLookup.Get(6446))
                {
                    return ValueLookup.Get(1284) != 0;
                }
            }
            return ValueLookup.Get(1288) != 0;
        }

        /// <summary>
        /// Returns a new, shorter array without the trailing wildcard token. The input array is not
        /// modified, so EndsWithWildcard can still be called on the original entry afterwards.
        /// </summary>
        private string[] StripWildcard(string[] path)
        {
            if (path.Length > ValueLookup.Get(1292))
            {
                if (path[path.Length - ValueLookup.Get(1296)] == StringLookup.Get(6446))
                {
                    string[] result = new string[path.Length - ValueLookup.Get(1300)];
                    Array.Copy(path, result, result.Length);
                    return result;
                }
            }
            return path;
        }

        /// <summary>
        /// Used only for error text. Segments containing the wildcard token anywhere are left out.
        /// </summary>
        private string JoinPath(string[] path)
        {
            string result = string.Empty;
            foreach (string segment in path)
            {
                if (!segment.Contains(StringLookup.Get(6446)))
                {
                    if (result == string.Empty)
                    {
                        result = string.Concat(result, segment);
                    }
                    else
                    {
                        result = string.Concat(result, StringLookup.Get(6449), segment);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The verbose option only changes the event type; every message is dispatched in both
        /// cases.
        /// </summary>
        private void Log(string message)
        {
            if (options.Verbose)
            {
                Logger.Dispatch(new LogEntry(message, (LogEntry.EventType)ValueLookup.Get(1312)));
                return;
            }
            Logger.Dispatch(new LogEntry(message, (LogEntry.EventType)ValueLookup.Get(1316)));
        }

        /// <summary>
        /// Parses the file line by line into sections, then applies the general, import and
        /// selection sections in that order. Later sections overwrite options set by earlier ones.
        /// </summary>
        public void LoadFile(string path)
        {
            Hashtable sections = new Hashtable();
            SettingLine section = null;
            string line = string.Empty;
            bool selectSeen = ValueLookup.Get(1320) != 0;
            using (StreamReader reader = new StreamReader(path))
            {
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Contains(StringLookup.Get(6452)))
                    {
                        int start = line.IndexOf(StringLookup.Get(6452));
                        int end = line.IndexOf(StringLookup.Get(6455));
                        string name = line.Substring(start + ValueLookup.Get(1324), end - ValueLookup.Get(1328));
                        SettingLine newSection = new SettingLine(name);
                        // Section names are stored lowercased, so a name repeated with different
                        // case still makes Hashtable.Add throw.
                        sections.Add(name.ToLower(), newSection);
                        section = newSection;
                    }
                    else if (line.Contains(StringLookup.Get(6458)))
                    {
                        int pos = line.IndexOf(StringLookup.Get(6458));
                        if (line[pos - ValueLookup.Get(1332)] == ValueLookup.Get(1336))
                        {
                            pos -= ValueLookup.Get(1340);
                        }
                        string key = line.Substring(ValueLookup.Get(1344), pos);
                        if (line[pos] == ValueLookup.Get(1348))
                        {
                            pos += ValueLookup.Get(1352);
                        }
                        if (line.Length > pos + ValueLookup.Get(1356))
                        {
                            if (line[pos + ValueLookup.Get(1360)] == ValueLookup.Get(1364))
                            {
                                pos += ValueLookup.Get(1368);
                            }
                        }
                        string value = line.Substring(pos + ValueLookup.Get(1372));
                        if (value.Length > ValueLookup.Get(1376))
                        {
                            while (value[value.Length - ValueLookup.Get(1388)] == (char)ValueLookup.Get(1392))
                            {
                                value = value.Substring(ValueLookup.Get(1380), value.Length - ValueLookup.Get(1384));
                            }
                        }
                        // Keys and values are both lowercased before storing. Every later
                        // GetValue, including output and import paths, returns lowercase text.
                        section.Add(key.ToLower(), value.ToLower());
                        // Only key order within the selection section decides the pass order. The
                        // deselect flag is set only if the deselect key is read while the select
                        // key has not been seen yet.
                        if (section.Name.ToLower() == StringLookup.Get(6461))
                        {
                            if (key.ToLower() == StringLookup.Get(6476))
                            {
                                selectSeen = ValueLookup.Get(1396) != 0;
                            }
                            if (key.ToLower() == StringLookup.Get(6491) && !selectSeen)
                            {
                                deselectFirst = ValueLookup.Get(1400) != 0;
                            }
                        }
                    }
                }
            }

            if (options.Workspace != null)
            {
                SettingLine general = (SettingLine)sections[StringLookup.Get(6506)];
                if (general.GetValue(StringLookup.Get(6519)) == string.Empty)
                {
                    options.Workspace.Settings.Interface = StringLookup.Get(6528);
                }
                else
                {
                    options.Workspace.Settings.Interface = string.Concat(StringLookup.Get(6537), general.GetValue(StringLookup.Get(6519)));
                }
                // An empty timeout uses the default. A non-integer value throws instead of falling
                // back to it.
                if (general.GetValue(StringLookup.Get(6544)) == string.Empty)
                {
                    options.Workspace.Settings.Timeout = ValueLookup.Get(1404);
                }
                else
                {
                    int timeout = ValueLookup.Get(1408);
                    if (!int.TryParse(general.GetValue(StringLookup.Get(6544)), out timeout))
                    {
                        throw new Exception(StringLookup.Get(6553));
                    }
                    options.Workspace.Settings.Timeout = timeout;
                }
                // Comment and retries are only overwritten when present, so earlier workspace
                // values survive an empty key.
                if (general.GetValue(StringLookup.Get(6648)) != string.Empty)
                {
                    options.Workspace.Settings.Comment = general.GetValue(StringLookup.Get(6648));
                }
                if (general.GetValue(StringLookup.Get(6653)) != string.Empty)
                {
                    int retries = ValueLookup.Get(1412);
                    if (!int.TryParse(general.GetValue(StringLookup.Get(6653)), out retries))
                    {
                        throw new Exception(StringLookup.Get(6666));
                    }
                    options.Workspace.Settings.Retries = retries;
                }
            }

            // Missing import sections are skipped. When both are present, the second runs later,
            // so its output path wins.
            SettingLine firstImport = (SettingLine)sections[StringLookup.Get(6757)];
            if (firstImport != null)
            {
                if (firstImport.GetValue(StringLookup.Get(6770)) != string.Empty)
                {
                    options.OutputPath = firstImport.GetValue(StringLookup.Get(6770));
                }
                if (firstImport.GetValue(StringLookup.Get(6791)) != string.Empty)
                {
                    if (firstImport.GetValue(StringLookup.Get(6791)).Trim().ToLower() == StringLookup.Get(6808))
                    {
                        options.AutoStart = ValueLookup.Get(1416) != 0;
                    }
                }
                string importPath = string.Empty;
                // Without an explicit path, the import file name comes from the config file's own
                // path: everything before the last occurrence of a fixed string, plus a fixed
                // suffix.
                if (firstImport.GetValue(StringLookup.Get(6815)) == string.Empty)
                {
                    int index = path.LastIndexOf(StringLookup.Get(2485));
                    importPath = string.Concat(path.Substring(ValueLookup.Get(1420), index), StringLookup.Get(3732));
                    // A missing import file throws before Import is called, so the workspace is
                    // not partly imported.
                    if (!File.Exists(importPath))
                    {
                        throw new Exception(string.Concat(StringLookup.Get(6832), importPath, StringLookup.Get(6843)));
                    }
                    options.Workspace.Import(importPath);
                }
                else
                {
                    importPath = firstImport.GetValue(StringLookup.Get(6815));
                    if (!File.Exists(importPath))
                    {
                        throw new Exception(string.Concat(StringLookup.Get(6832), importPath, StringLookup.Get(6843)));
                    }
                    options.Workspace.Import(importPath);
                }
            }

            SettingLine secondImport = (SettingLine)sections[StringLookup.Get(6866)];
            if (secondImport != null)
            {
                if (secondImport.GetValue(StringLookup.Get(6770)) != string.Empty)
                {
                    options.OutputPath = secondImport.GetValue(StringLookup.Get(6770));
                }
                string importPath = string.Empty;
                if (secondImport.GetValue(StringLookup.Get(6815)) == string.Empty)
                {
                    int index = path.LastIndexOf(StringLookup.Get(2485));
                    importPath = string.Concat(path.Substring(ValueLookup.Get(1424), index), StringLookup.Get(3732));
                    if (!File.Exists(importPath))
                    {
                        throw new Exception(string.Concat(StringLookup.Get(6832), importPath, StringLookup.Get(6843)));
                    }
                    options.Workspace.Import(importPath);
                }
                else
                {
                    importPath = secondImport.GetValue(StringLookup.Get(6815));
                    if (!File.Exists(importPath))
                    {
                        throw new Exception(string.Concat(StringLookup.Get(6832), importPath, StringLookup.Get(6843)));
                    }
                    options.Workspace.Import(importPath);
                }
            }

            // This block runs after the first import section, so an autostart value here overrides
            // the one set there.
            SettingLine selection = (SettingLine)sections[StringLookup.Get(6461)];
            if (selection != null)
            {
                // Only two exact values, after trimming, change a setting. Any other value leaves
                // the setting as it was.
                if (selection.GetValue(StringLookup.Get(6791)) != string.Empty)
                {
                    if (selection.GetValue(StringLookup.Get(6791)).Trim().ToLower() == StringLookup.Get(6808))
                    {
                        options.AutoStart = ValueLookup.Get(1428) != 0;
                    }
                    if (selection.GetValue(StringLookup.Get(6791)).Trim().ToLower() == StringLookup.Get(6877))
                    {
                        options.AutoStart = ValueLookup.Get(1432) != 0;
                    }
                }
                if (selection.GetValue(StringLookup.Get(6886)) != string.Empty)
                {
                    if (selection.GetValue(StringLookup.Get(6886)).Trim().ToLower() == StringLookup.Get(6808))
                    {
                        allowDeviations = ValueLookup.Get(1436) != 0;
                    }
                    if (selection.GetValue(StringLookup.Get(6886)).Trim().ToLower() == StringLookup.Get(6877))
                    {
                        allowDeviations = ValueLookup.Get(1440) != 0;
                    }
                }
                if (selection.GetValue(StringLookup.Get(6897)) != string.Empty)
                {
                    if (selection.GetValue(StringLookup.Get(6897)).Trim().ToLower() == StringLookup.Get(6808))
                    {
                        applyDefaults = ValueLookup.Get(1444) != 0;
                    }
                    if (selection.GetValue(StringLookup.Get(6897)).Trim().ToLower() == StringLookup.Get(6877))
                    {
                        applyDefaults = ValueLookup.Get(1448) != 0;
                    }
                }
                if (selection.GetValue(StringLookup.Get(6476)) != string.Empty)
                {
                    // A non-empty key replaces the whole list rather than appending to it.
                    selectList = new List<string[]>();
                    string text = selection.GetValue(StringLookup.Get(6476)).Replace(StringLookup.Get(5483), StringLookup.Get(6936)).Replace(StringLookup.Get(6939), StringLookup.Get(6936));
                    char[] entrySeparators = new char[ValueLookup.Get(1452)];
                    entrySeparators[ValueLookup.Get(1456)] = (char)ValueLookup.Get(1460);
                    string[] entries = text.Split(entrySeparators);
                    for (int i = ValueLookup.Get(1464); i < entries.Length; i += ValueLookup.Get(1492))
                    {
                        // Each entry has a fixed string removed, is lowercased and is split on two
                        // path separators. Empty-entry handling follows the split options value.
                        entries[i] = entries[i].Replace(StringLookup.Get(3823), "");
                        char[] pathSeparators = new char[ValueLookup.Get(1468)];
                        pathSeparators[ValueLookup.Get(1472)] = (char)ValueLookup.Get(1476);
                        pathSeparators[ValueLookup.Get(1480)] = (char)ValueLookup.Get(1484);
                        selectList.Add(entries[i].ToLower().Split(pathSeparators, (StringSplitOptions)ValueLookup.Get(1488)));
                    }
                    // Sorting by descending segment count makes deeper paths run before shallower
                    // ones in the apply passes.
                    selectList.Sort((a, b) => b.Length.CompareTo(a.Length));
                }
                if (selection.GetValue(StringLookup.Get(6491)) != string.Empty)
                {
                    deselectList = new List<string[]>();
                    string text = selection.GetValue(StringLookup.Get(6491)).Replace(StringLookup.Get(5483), StringLookup.Get(6936)).Replace(StringLookup.Get(6939), StringLookup.Get(6936));
                    char[] entrySeparators = new char[ValueLookup.Get(1496)];
                    entrySeparators[ValueLookup.Get(1500)] = (char)ValueLookup.Get(1504);
                    string[] entries = text.Split(entrySeparators);
                    for (int i = ValueLookup.Get(1508); i < entries.Length; i += ValueLookup.Get(1536))
                    {
                        entries[i] = entries[i].Replace(StringLookup.Get(3823), "");
                        char[] pathSeparators = new char[ValueLookup.Get(1512)];
                        pathSeparators[ValueLookup.Get(1516)] = (char)ValueLookup.Get(1520);
                        pathSeparators[ValueLookup.Get(1524)] = (char)ValueLookup.Get(1528);
                        deselectList.Add(entries[i].ToLower().Split(pathSeparators, (StringSplitOptions)ValueLookup.Get(1532)));
                    }
                    deselectList.Sort((a, b) => b.Length.CompareTo(a.Length));
                }
            }
        }
    }
}
