/*
 * Finds the registry entry whose work folder matches a given root path, shows which option index
 * it has stored, and lets the user choose another option, which is written back. The caption and
 * title texts come from an optional XmlDataProvider when the dialog is built. The registry search
 * runs once, on the first activation, and records the matching key in m_KeyPath for the OK button
 * to write to. Index 0 counts as the default: if a stored or chosen value is 0, the dialog closes
 * with DialogResult true. NeedsRegistryUpdate runs the same search without any UI.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace App 
{
    /// <summary>
    /// Interaktionslogik für W_MovieStore.xaml
    /// </summary>
    public partial class RegistryChoiceDialog : Window
    {
        string m_Root = string.Empty;
        /// <summary>
        /// The combo box options, in order. Entry 0 may be replaced by the XML "movieStore" text,
        /// and its index is the default that m_XmlInitiallySelectedMap names.
        /// </summary>
        string[] m_xmlPaths = new string[] { Messages.Get(34776), Messages.Get(34793), Messages.Get(34806), Messages.Get(34825) };
        /// <summary>
        /// Index of the default option. It ends the dialog when it is stored, and the combo box
        /// will not stay on it.
        /// </summary>
        int m_XmlInitiallySelectedMap = 0;
        string m_HKLM_BASE = @"SOFTWARE\WOW6432Node";
        string m_Key = @"WorkFolder";
        string m_Subfolder = string.Empty;
        /// <summary>
        /// Set during a registry search to the WorkFolder key path it opened last. This is the key
        /// that ok_Click writes to.
        /// </summary>
        string m_KeyPath = string.Empty;
        string m_NameValue = Messages.Get(34844);
        string m_MovieStoreValue = "MOVIE_STORE";
        string m_CaptionText = Messages.Get(34865);
        string m_CaptionSuffix = Messages.Get(34930);
        string m_Description = Messages.Get(35023);
        string m_DefaultName = Messages.Get(35044);
        string m_TitleText = Messages.Get(35053);

        /// <summary>
        /// The Activated event fires each time the window gets focus, so this flag keeps the
        /// registry search and its auto-close to the first activation only.
        /// </summary>
        bool m_Activated = false;

        public RegistryChoiceDialog(string calrilioRoot, System.Windows.Data.XmlDataProvider m_dctini)
        {
            InitializeComponent();
            m_Root = calrilioRoot;
            // This runs before the combo box is filled, so an XML replacement for entry 0 ends up
            // in the list.
            readTexts(m_dctini);

            foreach (string item in m_xmlPaths)
            {
                optionsComboBox.Items.Add(item);
            }
        }

        void readTexts(System.Windows.Data.XmlDataProvider m_dctini)
        {
            if (m_dctini != null)
            {
                try
                {
                    // SelectSingleNode returns null for a missing node, and reading InnerText then
                    // throws. The empty catch keeps the defaults for that field and every later
                    // one, while fields already read stay replaced.
                    m_xmlPaths[0] = m_dctini.Document.SelectSingleNode("movieStore").InnerText;
                    m_CaptionText = m_dctini.Document.SelectSingleNode("movieStore1").InnerText;
                    m_CaptionSuffix = m_dctini.Document.SelectSingleNode("movieStore2").InnerText;
                    m_Description = m_dctini.Document.SelectSingleNode("movieStore3").InnerText;
                    m_TitleText = m_dctini.Document.SelectSingleNode("movieStoreService").InnerText;
                }
                catch (Exception)
                {
                }
            }
            // "%0" is filled with the default name until a registry Name value replaces it during
            // the search.
            captionLabel.Content = m_CaptionText.Replace("%0", m_DefaultName) + Environment.NewLine + m_CaptionSuffix;
            descriptionLabel.Content = m_Description;
            this.Title = m_TitleText.Replace("%0", m_DefaultName);
        }

        void fetchCurrentMap()
        {
            if (m_Activated)
                return;
            m_Activated = true;
            Microsoft.Win32.RegistryKey OurKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(m_HKLM_BASE);
            bool foundreg = false;
            if (OurKey != null)
            {
                string[] OurSubKeyClassIDs = OurKey.GetSubKeyNames();
                if (OurSubKeyClassIDs.Length >= 1)
                {
                    foreach (string subKey in OurSubKeyClassIDs)
                    {
                        // For example, for subkey X this is SOFTWARE\WOW6432Node\X.
                        m_Subfolder = m_HKLM_BASE + @"\" + subKey;
                        OurKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(m_Subfolder);

                        // show the name of the repository in the caption and the title
                        string[] OurValueNames = OurKey.GetValueNames();
                        foreach (string valueName in OurValueNames)
                        {
                            if (valueName == m_NameValue)
                            {
                                string name = OurKey.GetValue(valueName, "").ToString();
                                captionLabel.Content = m_CaptionText.Replace("%0", name) + Environment.NewLine + m_CaptionSuffix;
                                this.Title = m_TitleText.Replace("%0", name);
                                break;
                            }
                        }

                        // For example SOFTWARE\WOW6432Node\X\WorkFolder. If no subkey matches,
                        // this keeps the path of the last subkey tried.
                        m_KeyPath = m_Subfolder + @"\" + m_Key;
                        OurKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(m_KeyPath);
                        if (OurKey == null)
                            continue;

                        string[] OurValueNames1 = OurKey.GetValueNames();
                        bool found = false;
                        foreach (string valueName1 in OurValueNames1)
                        {
                            string value = OurKey.GetValue(valueName1, "").ToString();
                            // Substring match: any value in WorkFolder that contains the root path
                            // counts as a match.
                            if (value.Contains(m_Root))
                            {
                                found = true;
                                break;
                            }
                        }

                        if (found)
                        {
                            // If MOVIE_STORE is missing, the default 0 is used, which closes the
                            // dialog. Text that is not numeric makes Convert.ToInt32 throw.
                            int pos = Convert.ToInt32(OurKey.GetValue(m_MovieStoreValue, m_XmlInitiallySelectedMap).ToString());
                            // A stored 0 closes the dialog without offering choices. Any other
                            // value preselects that option so the user can change it.
                            if (pos == m_XmlInitiallySelectedMap)
                            {
                                endDialog(true);
                            }
                            else
                            {
                                optionsComboBox.SelectedIndex = pos;
                                foundreg = true;
                            }
                            // Stops at the first matching subkey, so m_KeyPath stays on the key
                            // that OK writes to.
                            break;
                        }
                    }
                }
            }

            // Reached when nothing matched or the stored index was 0. The dialog closes with true.
            if (!foundreg)
            {
                endDialog(true);
            }
        }

        /// <summary>
        /// Returns true at the first matching WorkFolder key whose MOVIE_STORE is not 0. A match
        /// holding 0 does not stop the loop, so later subkeys are still checked. It also overwrites
        /// m_KeyPath.
        /// </summary>
        public bool NeedsRegistryUpdate()
        {
            Microsoft.Win32.RegistryKey OurKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(m_HKLM_BASE);
            if (OurKey != null)
            {
                string[] OurSubKeyClassIDs = OurKey.GetSubKeyNames();
                if (OurSubKeyClassIDs.Length >= 1)
                {
                    foreach (string subKey in OurSubKeyClassIDs)
                    {
                        m_KeyPath = m_HKLM_BASE + @"\" + subKey + @"\" + m_Key;
                        OurKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(m_KeyPath);
                        if (OurKey == null)
                            continue;

                        string[] OurValueNames = OurKey.GetValueNames();
                        bool found = false;
                        foreach (string valueName in OurValueNames)
                        {
                            string value = OurKey.GetValue(valueName, "").ToString();
                            if (value.Contains(m_Root))
                            {
                                found = true;
                                break;
                            }
                        }

                        if (found)
                        {
                            int pos = Convert.ToInt32(OurKey.GetValue(m_MovieStoreValue, m_XmlInitiallySelectedMap).ToString());
                            if (pos != m_XmlInitiallySelectedMap)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        private void m_this_Activated(object sender, EventArgs e)
        {
            fetchCurrentMap();
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            int index = optionsComboBox.SelectedIndex;

            // Opened writable, which needs m_KeyPath set by a search that ran earlier.
            Microsoft.Win32.RegistryKey OurKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(m_KeyPath, true);
            OurKey.SetValue(m_MovieStoreValue, (object)index);

            // Index 0 returns true. Any other index closes without setting DialogResult, so
            // ShowDialog returns false.
            if(index == m_XmlInitiallySelectedMap)
            {
                endDialog(true);
            }
            else
            {
                this.Close();
            }
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without writing anything, and ShowDialog returns false.
            this.Close();
        }

        void endDialog(bool bval)
        {
            this.DialogResult = bval;
            this.Close();
        }

        private void comboSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 cannot stay selected: picking it moves the selection to 1. This handler also
            // runs when fetchCurrentMap sets SelectedIndex to a nonzero value, and then it leaves
            // that value alone.
            if (optionsComboBox.SelectedIndex == m_XmlInitiallySelectedMap)
            {
                optionsComboBox.SelectedIndex = optionsComboBox.SelectedIndex + 1;
            }
        }
    }
}
