/*
 * Runs an options dialog whose check boxes are bound to the general options of the application's
 * current options object. Its language list is built from the bootstrapper's language entries, and
 * its preload box reads and edits a startup registry entry. The constructor sets an initializing
 * flag from a lookup value, localizes the captions, writes the settings file, binds the controls,
 * then reassigns the flag. The language handler only writes the option while that flag is cleared.
 * The OK handler saves the settings and records a flag that the closing handler reads to decide
 * whether to reload the settings file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace App
{
    public partial class OptionsWindow : Window
    {
        /// <summary>
        /// Assigned by the OK handler and read in Window_Closing to choose whether the settings
        /// file is reloaded.
        /// </summary>
        private bool okClicked;

        /// <summary>
        /// Read by comboBoxLanguage_SelectionChanged, because FillLanguages assigns SelectedItem
        /// during binding and that raises SelectionChanged.
        /// </summary>
        private bool isInitializing;

        /// <summary>
        /// Assigned by the language handler; the OK handler reads it to dispose the main window's
        /// panels.
        /// </summary>
        private bool languageChanged;

        public OptionsWindow()
        {
            okClicked = ValueLookup.GetValue(1596) != 0;
            isInitializing = ValueLookup.GetValue(1600) != 0;
            this.InitializeComponent();
            string ste = AppDomain.CurrentDomain.BaseDirectory;
            // The icon path is resolved against the application base directory, not the current
            // working directory.
            this.Icon = BitmapFrame.Create(new Uri(Path.Combine(ste, StringLookup.GetString(4005))));
            this.LocalizeControls();
            AppStartup settings = Application.Current as AppStartup;
            settings.SaveSettingsFile();
            this.BindOptions();
            // Reassigned only after BindOptions, so selection changes raised while filling the
            // language list see the earlier value.
            isInitializing = ValueLookup.GetValue(1604) != 0;
        }

        private void LocalizeControls()
        {
            try
            {
                // Each caption is looked up through the bootstrapper. On any failure only the
                // caught exception's message text is carried into the new exception.
                this.Title = AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(6944));
                this.checkBoxOption1.Content = AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(6981));
                this.checkBoxOption2.Content = AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(7018));
                this.checkBoxOption3.Content = AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(7055));
                this.labelLanguage.Content = AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(7092));
                this.buttonOK.Content = AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(7129));
                this.buttonCancel.Content = AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(7166));
                this.checkBoxPreloadComponents.Content = AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(7203));
            }
            catch (Exception ex)
            {
                throw new Exception(string.Concat(StringLookup.GetString(7240), ex.Message));
            }
        }

        private void BindOptions()
        {
            try
            {
                // Each of the three bindings uses a property path on GeneralOptions with a mode
                // cast from a lookup value. The returned expressions are not read afterwards.
                Binding b = new Binding(StringLookup.GetString(7317));
                b.Source = AppStartup.CurrentOptions.GeneralOptions;
                b.Mode = (BindingMode)ValueLookup.GetValue(1540);
                BindingExpressionBase be = BindingOperations.SetBinding(checkBoxOption1, ToggleButton.IsCheckedProperty, b);
                b = new Binding(StringLookup.GetString(7334));
                b.Source = AppStartup.CurrentOptions.GeneralOptions;
                b.Mode = (BindingMode)ValueLookup.GetValue(1544);
                BindingExpressionBase be2 = BindingOperations.SetBinding(checkBoxOption2, ToggleButton.IsCheckedProperty, b);
                b = new Binding(StringLookup.GetString(7353));
                b.Source = AppStartup.CurrentOptions.GeneralOptions;
                b.Mode = (BindingMode)ValueLookup.GetValue(1548);
                BindingExpressionBase be3 = BindingOperations.SetBinding(checkBoxOption3, ToggleButton.IsCheckedProperty, b);
                // Visibility is copied once rather than bound, so later changes to the option do
                // not reach the box.
                checkBoxOption3.Visibility = AppStartup.CurrentOptions.GeneralOptions.CheckForUpdatesVisibility;
                // The registry key name is built from the company name, a separator string and the
                // product name. The two preload handlers build the same name.
                checkBoxPreloadComponents.IsChecked =
                    new bool?(RendaNia.StartupRegistryManager.IsRegistryChecked(string.Concat(AppStartup.GetCompanyName(), StringLookup.GetString(3626), AppStartup.GetProductName())));
                this.FillLanguages();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Concat(StringLookup.GetString(7394), ex.Message));
            }
        }

        private void FillLanguages()
        {
            try
            {
                // Items must be empty before ItemsSource is assigned; WPF throws
                // InvalidOperationException otherwise.
                this.comboBoxLanguage.Items.Clear();
                ObservableCollection<ComboBoxItem> items = new ObservableCollection<ComboBoxItem>();
                this.comboBoxLanguage.ItemsSource = items;
                List<LanguageEntry> appCultures = AppStartup.BootstrapperInstance.GetEntries();
                foreach (LanguageEntry app in appCultures)
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = app.Language;
                    items.Add(comboBoxItem);
                    // The box shows each entry's Language, but the option stores its FileName. If
                    // no entry matches, nothing is selected; if several match, the last one stays
                    // selected.
                    if (string.Equals(AppStartup.CurrentOptions.GeneralOptions.Language, app.FileName))
                    {
                        comboBoxLanguage.SelectedItem = comboBoxItem;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Concat(StringLookup.GetString(7465), ex.Message));
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (this.okClicked)
            {
                AppStartup settings = Application.Current as AppStartup;
                settings.LoadSettingsFile();
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.okClicked = ValueLookup.GetValue(1552) != 0;
            AppStartup settings = Application.Current as AppStartup;
            settings.SaveSettingsFile();
            if (this.languageChanged)
            {
                MainWindow2 mainView = Application.Current.MainWindow as MainWindow2;
                mainView.DisposePanels();
            }
            // Setting DialogResult closes a dialog shown with ShowDialog and raises Closing.
            // Window_Closing therefore sees the okClicked value assigned above.
            this.DialogResult = new bool?(ValueLookup.GetValue(1556) != 0);
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
        }

        private void comboBoxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.isInitializing)
            {
                // Maps the shown text back to a FileName. If several entries share that text, the
                // last match wins. A null SelectedItem makes the cast-and-Content access throw.
                foreach (LanguageEntry cultureInfo in AppStartup.BootstrapperInstance.GetEntries())
                {
                    if (string.Equals(cultureInfo.Language, ((ComboBoxItem)this.comboBoxLanguage.SelectedItem).Content.ToString()))
                    {
                        AppStartup.CurrentOptions.GeneralOptions.Language = cultureInfo.FileName;
                    }
                }
                // Assigned even when no entry matched the selected text.
                this.languageChanged = ValueLookup.GetValue(1560) != 0;
            }
        }

        private void checkBoxPreloadComponents_Checked(object sender, RoutedEventArgs e)
        {
            string keyName = string.Concat(AppStartup.GetCompanyName(), StringLookup.GetString(3626), AppStartup.GetProductName());
            // The registry value is the local path of the running executable.
            string valueName = new Uri(Process.GetCurrentProcess().MainModule.FileName).LocalPath;
            List<string> culturesToShowChange = new List<string>();
            culturesToShowChange.Add(StringLookup.GetString(7536));
            if (!RendaNia.StartupRegistryManager.SetStartupProjectRegistry(keyName, valueName, culturesToShowChange))
            {
                // On failure the failure is logged with an event type from a lookup, and Handled
                // is set from another lookup. The box stays checked.
                Logger.Record(new LogEntry(TraceBuffer.FindValue(StringLookup.GetString(7549)), (LogEntry.EventType)ValueLookup.GetValue(1564)));
                e.Handled = ValueLookup.GetValue(1568) != 0;
            }
        }

        private void checkBoxPreloadComponents_Unchecked(object sender, RoutedEventArgs e)
        {
            // Uses the same key name as BindOptions. A failed removal is logged, and the box stays
            // unchecked.
            if (!RendaNia.StartupRegistryManager.RemoveStartupProjectRegistry(string.Concat(AppStartup.GetCompanyName(), StringLookup.GetString(3626), AppStartup.GetProductName())))
            {
                Logger.Record(new LogEntry(TraceBuffer.FindValue(StringLookup.GetString(7549)), (LogEntry.EventType)ValueLookup.GetValue(1572)));
                e.Handled = ValueLookup.GetValue(1576) != 0;
            }
        }
    }
}
