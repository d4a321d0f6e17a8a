/*
 * Keeps a list of recent file paths and a list of pinned entries in the Windows registry, and
 * shows each list as numbered entries in a WPF submenu. Attach must run first: it checks the owner
 * window's type against the chosen MenuTarget, opens or creates the registry subkeys, reads the
 * stored lists and builds the menus, in that order. AddRecentFile and AddPinnedFile change only
 * the in-memory lists and menus, and nothing reaches the registry until SaveAndClose or
 * Window_Closing writes the lists back and closes the keys. Clicking a recent entry passes its
 * path to the owner window through IAppendable or ILogSink.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Win32;
using System.IO;
using System.Windows.Controls;
using System.Windows;

namespace App
{
    public class RecentFilesMenu
    {
        #region vars

        /// <summary>
        /// Every registry value name is this prefix plus a number. Recent entries use file1, file2,
        /// and so on. Pinned entries use even numbers only: file0, file2, file4.
        /// </summary>
        private const string FilePrefix = "file";

        private Window ownerWindow;
        private MenuItem recentMenuItem;
        private MenuItem pinnedMenuItem;
        private List<string> recentFiles;
        private List<string> pinnedFiles;
        /// <summary>
        /// Stays null until Attach opens it through OpenKeys, which is why SaveAndClose checks for
        /// null before closing.
        /// </summary>
        private RegistryKey recentKey = null;
        private RegistryKey pinnedKey = null;
        private MenuTarget menuTarget;
        /// <summary>
        /// Caps the length of both lists in AddRecentFile and AddPinnedFile. It also bounds the
        /// names LoadPinnedFiles reads: with 20, these run from file0 to file38.
        /// </summary>
        private int maxFiles = 20;
        #endregion

        public RecentFilesMenu()
        {
            recentFiles = new List<string>();
            pinnedFiles = new List<string>();
        }

        /// <summary>
        /// Reads only the lists the target covers, so with Recent only recentKey is used and
        /// pinnedKey stays null.
        /// </summary>
        private void LoadLists()
        {
            try
            {
                switch (menuTarget)
                {
                    case MenuTarget.Recent:
                        LoadRecentFiles();
                        break;
                    case MenuTarget.Pinned:
                        LoadPinnedFiles();
                        break;
                    case MenuTarget.Both:
                        LoadRecentFiles();
                        LoadPinnedFiles();
                        break;
                    default:
                        throw new Exception("Default in switch.");
                }
            }
            // try
            catch (Exception e)
            {
                // Each method in this class rethrows with its own name before the inner
                // exception's text, so a failure inside Attach arrives as a message that lists the
                // chain of calls, outermost first.
                throw new Exception("RecentFilesMenu.LoadLists()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Reads every value in the recent key in the order GetValueNames returns them, not by
        /// numbered name. It stops at the first empty value, so any entries after that one are not
        /// loaded.
        /// </summary>
        private void LoadRecentFiles()
        {
            try
            {
                string value = string.Empty;

                recentFiles.Clear();
                string[] valueNames = recentKey.GetValueNames();
                for (int i = 0; i < valueNames.Length; i = i + 1)
                {
                    // A missing value comes back as the empty default. A value that is not a
                    // string fails the cast, and the error is rethrown below.
                    value = (string)recentKey.GetValue(valueNames[i], "");
                    if (value.Length == 0)
                    {
                        break;
                    }
                    else
                    {
                        recentFiles.Add(value);
                    }
                }
            }//try
            catch (Exception ex)
            {
                throw new Exception("RecentFilesMenu.LoadRecentFiles()\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Reads file0, file2, file4 and so on, up to maxFiles names. It stops at the first name
        /// that is missing or empty, so a gap cuts off every pinned entry after it.
        /// </summary>
        private void LoadPinnedFiles()
        {
            try
            {
                string valueName = string.Empty;
                string value = string.Empty;

                pinnedFiles.Clear();
                for (int i = 0; i < maxFiles * 2; i += 2)
                {
                    valueName = FilePrefix + i;
                    value = (string)pinnedKey.GetValue(valueName, "");
                    if (value.Length == 0)
                    {
                        break;
                    }
                    else
                    {
                        pinnedFiles.Add(value);
                    }
                }
            }//try
            catch (Exception ex)
            {
                throw new Exception("RecentFilesMenu.LoadPinnedFiles()\n" + ex.ToString());
            }
        }

        /// <summary>
        /// A list that is empty is not written at all, so the values already stored for it stay in
        /// the registry and are loaded again by the next Attach.
        /// </summary>
        private void SaveLists()
        {
            try
            {
                switch (menuTarget)
                {
                    case MenuTarget.Recent:
                        if (recentFiles.Count > 0)
                        {
                            SaveRecentFiles();
                        }//of if
                        break;
                    case MenuTarget.Pinned:
                        if (pinnedFiles.Count > 0)
                        {
                            SavePinnedFiles();
                        }//of if
                        break;
                    case MenuTarget.Both:
                        if (recentFiles.Count > 0)
                        {
                            SaveRecentFiles();
                        }//of if
                        if (pinnedFiles.Count > 0)
                        {
                            SavePinnedFiles();
                        }//of if
                        break;
                    default:
                        throw new Exception("Default in switch.");
                }
            }
            // try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.SaveLists()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Writes the list in order as file1..fileN, with the newest entry first. It then deletes
        /// the higher-numbered names left over from a longer earlier list. Example: a list of 3
        /// over a stored list of 5 writes file1 to file3, deletes file4 and file5, and stops at
        /// file6 because it is absent.
        /// </summary>
        private void SaveRecentFiles()
        {
            try
            {
                int index = 1;
                foreach (string file in recentFiles)
                {
                    recentKey.SetValue(FilePrefix + (index++), file);
                }
                // The cleanup stops at the first gap in the numbering, so stale values that sit
                // past a gap are left in place.
                while (recentKey.GetValue(FilePrefix + index) != null)
                {
                    recentKey.DeleteValue(FilePrefix + (index++));
                }
            }//try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.SaveRecentFiles()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Writes the same way as SaveRecentFiles but steps the number by 2. Three entries become
        /// file0, file2 and file4, then file6, file8 and the following even names are deleted while
        /// they exist. This matches the names LoadPinnedFiles reads.
        /// </summary>
        private void SavePinnedFiles()
        {
            try
            {

                int index = 0;
                foreach (string file in pinnedFiles)
                {
                    pinnedKey.SetValue(FilePrefix + index, file);
                    index += 2;
                }
                while (pinnedKey.GetValue(FilePrefix + index) != null)
                {
                    pinnedKey.DeleteValue(FilePrefix + index);
                    index += 2;
                }
            }//try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.SavePinnedFiles()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Makes sure the base subkey exists, then opens the list keys the target needs as separate
        /// sibling subkeys of baseKey. Their names are derived from subKeyName, so the base
        /// subkey's own values are never read or written here.
        /// </summary>
        private void OpenKeys(RegistryKey baseKey, string subKeyName)
        {
            try
            {
                // Opened read-only and closed again at once. It serves only to test whether the
                // subkey exists.
                RegistryKey existingKey = baseKey.OpenSubKey(subKeyName);
                if (existingKey == null)//nema kreirano da se kreira sada
                {
                    RegistryKey createdKey = baseKey.CreateSubKey(subKeyName);
                }
                else//subkey vec postoji 
                {
                    existingKey.Close();

                }//else

                switch (menuTarget)
                {
                    case MenuTarget.Recent:
                        OpenRecentKey(baseKey, subKeyName);
                        break;
                    case MenuTarget.Pinned:
                        OpenPinnedKey(baseKey, subKeyName);
                        break;
                    case MenuTarget.Both:
                        OpenRecentKey(baseKey, subKeyName);
                        OpenPinnedKey(baseKey, subKeyName);
                        break;
                    case MenuTarget.None:
                        throw new Exception("MenuTarget.None.");
                    default:
                        throw new Exception("Default in switch.");
                }
            }//try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.OpenKeys()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Picks the sibling key name by adding a suffix: a name that contains _x32 gets _x64, and
        /// any other name gets _x32. For example, Settings becomes Settings_x32 and Settings_x32
        /// becomes Settings_x32_x64. The key is opened writable so SaveRecentFiles can set and
        /// delete values, and it is created if absent.
        /// </summary>
        private void OpenRecentKey(RegistryKey baseKey, string subKeyName)
        {
            try
            {
                if (subKeyName.Contains("_x32"))
                {
                    subKeyName += "_x64";
                }
                else
                {
                    subKeyName += "_x32";
                }
                this.recentKey = baseKey.OpenSubKey(subKeyName, true);
                if (this.recentKey == null)
                {
                    this.recentKey = baseKey.CreateSubKey(subKeyName);
                }//if
            }
            // try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.OpenRecentKey()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Adds _pinned before the same suffix rule, so Settings becomes Settings_pinned_x32. This
        /// keeps the pinned values apart from the recent ones even though both use the file prefix.
        /// </summary>
        private void OpenPinnedKey(RegistryKey baseKey, string subKeyName)
        {
            try
            {
                subKeyName += "_pinned";//a key of its own: the recent list has file1, file2 ... too
                if (subKeyName.Contains("_x32"))
                {
                    subKeyName += "_x64";
                }
                else
                {
                    subKeyName += "_x32";
                }
                this.pinnedKey = baseKey.OpenSubKey(subKeyName, true);
                if (this.pinnedKey == null)
                {
                    this.pinnedKey = baseKey.CreateSubKey(subKeyName);
                }//if
            }
            // try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.OpenPinnedKey()\n" + e.ToString());
            }
        }

        private void BuildMenus()
        {
            try
            {
                switch (menuTarget)
                {
                    case MenuTarget.Recent:
                        BuildRecentMenu();
                        break;
                    case MenuTarget.Pinned:
                        BuildPinnedMenu();
                        break;
                    case MenuTarget.Both:
                        BuildRecentMenu();
                        BuildPinnedMenu();
                        break;
                    default:
                        throw new Exception("Default in switch.");
                }
            }//try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.BuildMenus()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Rebuilds the submenu from recentFiles. The item order therefore matches the list order,
        /// which RecentMenuItem_Click relies on when it maps a clicked item back to a path. An
        /// empty list leaves the submenu disabled with no children.
        /// </summary>
        private void BuildRecentMenu()
        {
            try
            {
                this.recentMenuItem.Items.Clear();

                if (recentFiles.Count == 0)
                {
                    this.recentMenuItem.IsEnabled = false;
                }//if
                else
                {
                    this.recentMenuItem.IsEnabled = true;
                    MenuItem m = null;
                    var number = 0;
                    foreach (string file in recentFiles)
                    {
                        m = new MenuItem();
                        // Numbering starts at 0 and only the file name is shown, for example
                        // 0.report.txt. The full path is kept in Tag.
                        m.Header = number++ + "." +  System.IO.Path.GetFileName(file);
                        m.Tag = file;
                        m.Click += new System.Windows.RoutedEventHandler(this.RecentMenuItem_Click);
                        this.recentMenuItem.Items.Add(m);
                    }//foreach
                }//else
            }
            // try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.BuildRecentMenu()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Builds the pinned submenu the same way as the recent one, but each header text comes
        /// from GetDisplayName and Tag holds the stored string unchanged.
        /// </summary>
        private void BuildPinnedMenu()
        {
            try
            {
                this.pinnedMenuItem.Items.Clear();

                if (pinnedFiles.Count == 0)
                {
                    this.pinnedMenuItem.IsEnabled = false;
                }//if
                else
                {
                    this.pinnedMenuItem.IsEnabled = true;

                    MenuItem m = null;
                    var number = 0;
                    foreach (string channelID in pinnedFiles)
                    {
                        m = new MenuItem();
                        m.Header = number++ + "." + this.GetDisplayName(channelID);
                        m.Tag = channelID;
                        m.Click += new System.Windows.RoutedEventHandler(this.PinnedMenuItem_Click);
                        this.pinnedMenuItem.Items.Add(m);
                    }//foreach
                }//else
            }
            // try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.BuildPinnedMenu()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Returns the text after the first _x32 marker, or the whole string when there is no
        /// marker. For example, abc_x32def gives def, and a name ending in _x32 gives an empty
        /// header.
        /// </summary>
        private string GetDisplayName(string name)
        {
            var markerIndex = name.IndexOf("_x32");
            if (markerIndex == -1)
            {
                return name;
            }
            // The value 4 is the length of _x32, so the substring starts right after the marker
            // and runs to the end.
            var displayName = name.Substring(markerIndex + 4, name.Length - (markerIndex + 4));
            return displayName;
        }

        /// <summary>
        /// Checks the window and the menu items for the target before it touches the registry, so a
        /// wrong window type or a null menu fails before any key is opened or created. For Both,
        /// the window must implement ILogSink and both menu items are required.
        /// </summary>
        public void Attach(Window window, MenuItem recentMenu, MenuItem pinnedMenu, RegistryKey baseKey, string subKeyName, MenuTarget target)
        {
            try
            {
                this.ownerWindow = window;
                this.menuTarget = target;


                switch (menuTarget)
                {
                    case MenuTarget.Recent:
                        if (!(this.ownerWindow is IAppendable))
                        {
                            throw new Exception("Wrong window type.");
                        }//if
                        if (recentMenu == null)
                        {
                            throw new Exception("Parameter pinDDMenuItemIN is null.");
                        }//if
                        this.recentMenuItem = recentMenu;
                        break;
                    case MenuTarget.Pinned:
                        if (!(this.ownerWindow is IRemovable))
                        {
                            throw new Exception("Wrong window type.");
                        }
                        if (pinnedMenu == null)
                        {
                            throw new Exception("Parameter pinnedMenuItemIN is null.");
                        }//if
                        this.pinnedMenuItem = pinnedMenu;
                        break;
                    case MenuTarget.Both:
                        if (!(this.ownerWindow is ILogSink))
                        {
                            throw new Exception("Wrong window type.");
                        }
                        if (recentMenu == null)
                        {
                            throw new Exception("Parameter pinDDMenuItemIN is null.");
                        }                       
                        this.recentMenuItem = recentMenu;
                        
                        if (pinnedMenu == null)
                        {
                            throw new Exception("Parameter pinnedMenuItemIN is null.");
                        }//if
                        this.pinnedMenuItem = pinnedMenu;
                        break;
                    case MenuTarget.None:
                        throw new Exception("Default in switch.");
                    default:
                        throw new Exception("Default in switch.");
                }

                // The order matters: the keys must be open before LoadLists reads them, and the
                // lists must be loaded before BuildMenus fills the submenus.
                OpenKeys(baseKey, subKeyName);
                LoadLists();
                BuildMenus();
            }//try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.Attach()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Moves an existing entry to the top instead of adding it twice. Only a brand-new path
        /// into a full list drops the oldest entry. Example: with 20 entries, a new path removes
        /// index 19 and goes in at index 0. With 20 entries and a path already listed, the removal
        /// brings the count to 19, so nothing else is dropped. The registry is updated only by a
        /// later save.
        /// </summary>
        public void AddRecentFile(string file)
        {
            try
            {
                this.RemoveRecentFile(file);//provera da li ga vec nemam ubacenog

                if (recentFiles.Count == maxFiles)
                {
                    recentFiles.RemoveAt(maxFiles - 1);
                }//of if

                recentFiles.Insert(0, file);
                this.BuildRecentMenu();
            }//try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.AddRecentFile()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Matching uses string.Equals, so it is case-sensitive and ordinal. Only the first match
        /// is removed, and the menu is not rebuilt here.
        /// </summary>
        public void RemoveRecentFile(string file)
        {
            try
            {
                int index = 0;
                foreach (var entry in recentFiles)
                {
                    if (entry.Equals(file))
                    {
                        recentFiles.RemoveAt(index);
                        // Stopping right after RemoveAt is required, because continuing the
                        // foreach over a list that has just changed would throw.
                        break;
                    }//if
                    index++;
                }//foreach
            }
            // try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.RemoveRecentFile()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Uses the same move-to-top and maxFiles rules as AddRecentFile, applied to the pinned
        /// list, and then rebuilds the pinned submenu.
        /// </summary>
        public void AddPinnedFile(string file)
        {
            try
            {
                this.RemovePinnedFile(file);//provera da li ga vec nemam ubacenog

                if (pinnedFiles.Count == maxFiles)
                {
                    pinnedFiles.RemoveAt(maxFiles - 1);
                }//of if

                pinnedFiles.Insert(0, file);
                this.BuildPinnedMenu();
            }//try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.AddPinnedFile()\n" + e.ToString());
            }

        }

        public void RemovePinnedFile(string file)
        {
            try
            {
                int index = 0;
                foreach (var entry in pinnedFiles)
                {
                    if (entry.Equals(file))
                    {
                        pinnedFiles.RemoveAt(index);
                        break;
                    }//if
                    index++;
                }//foreach
            }//try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.RemovePinnedFile()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Saves before closing, because SaveLists writes through recentKey and pinnedKey, and
        /// those calls would fail once the keys are closed.
        /// </summary>
        public void SaveAndClose()
        {
            try
            {
                SaveLists();

                if (recentKey != null)
                {
                    recentKey.Close();
                }//if  

                if (pinnedKey != null)
                {
                    pinnedKey.Close();
                }//if            
            
            }//try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.SaveAndClose()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Has the same body as SaveAndClose, with a signature that fits the window's Closing
        /// event.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs args)
        {
            try
            {
                SaveLists();

                if (recentKey != null)
                {
                    recentKey.Close();
                }//if  
          
                if (pinnedKey != null)
                {
                    pinnedKey.Close();
                }//if     
            
            }//try
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.Window_Closing()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Any exception in this handler, including a bad index or a failed Append, is caught and
        /// discarded below, so a failed click has no visible effect.
        /// </summary>
        private void RecentMenuItem_Click(object sender, System.EventArgs args)
        {
            try
            {
                string file = string.Empty;
                MenuItem clickedItem = (MenuItem)sender;
                if (clickedItem != null)
                {
                    // The item's position in the submenu is used as the index into recentFiles.
                    // This works only while the submenu is built from the current list, as
                    // BuildRecentMenu does.
                    file = recentFiles[this.recentMenuItem.Items.IndexOf(clickedItem)];
                    if (!file.Equals(string.Empty))
                    {
                        // The target decides which interface receives the path. Attach already
                        // required the window to implement it for that target.
                        switch (menuTarget)
                        {
                            case MenuTarget.Recent:
                                ((IAppendable)ownerWindow).Append(file);
                                break;
                            case MenuTarget.Both:
                                ((ILogSink)ownerWindow).Append(file);
                                break;
                            case MenuTarget.None:
                                throw new Exception("Default in switch.");
                            default:
                                throw new Exception("Default in switch.");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void PinnedMenuItem_Click(object sender, System.EventArgs args)
        {
            try
            {
                throw new Exception("PinnedItemHandler = null!");
            }
            catch (Exception e)
            {
                throw new Exception("RecentFilesMenu.PinnedMenuItem_Click()\n" + e.ToString());
            }
        }

        /// <summary>
        /// Selects which of the two lists an instance manages. Attach and OpenKeys reject None, and
        /// Both runs every load, save and build step for both lists.
        /// </summary>
        public enum MenuTarget
        {
            None = 0
            ,
            Recent = 1
            ,
            Pinned = 2
            ,
            Both = 3
            ,
        }//of enum
    }
}
