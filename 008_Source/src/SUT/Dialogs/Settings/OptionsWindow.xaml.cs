using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace App
{
    public partial class OptionsWindow : Window
    {
        private bool okClicked;

        private bool isInitializing;

        private bool languageChanged;

        public OptionsWindow()
        {
            okClicked = ValueLookup.GetValue(1596) != 0;
            isInitializing = ValueLookup.GetValue(1600) != 0;
            this.InitializeComponent();
            string ste = Holder113.Invoke(AnimationHolder.Call());
            LinkChecker.Call(this, DelegateFactory.Format(NoticeBoard.Call(ste, StringLookup.GetString(4005))));
            this.LocalizeControls();
            AppStartup settings = TaskRunner.Call() as AppStartup;
            settings.SaveSettingsFile();
            this.BindOptions();
            isInitializing = ValueLookup.GetValue(1604) != 0;
        }

        private void LocalizeControls()
        {
            try
            {
                WrapRouter.Call(this, AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(6944)));
                RegistrySlot037.Invoke(this.checkBoxOption1, AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(6981)));
                RegistrySlot037.Invoke(this.checkBoxOption2, AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(7018)));
                RegistrySlot037.Invoke(this.checkBoxOption3, AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(7055)));
                RegistrySlot037.Invoke(this.labelLanguage, AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(7092)));
                RegistrySlot037.Invoke(this.buttonOK, AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(7129)));
                RegistrySlot037.Invoke(this.buttonCancel, AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(7166)));
                RegistrySlot037.Invoke(this.checkBoxPreloadComponents, AppStartup.BootstrapperInstance.GetTextById(StringLookup.GetString(7203)));
            }
            catch (Exception ex)
            {
                throw Holder031.Call(Holder036.Call(StringLookup.GetString(7240), ExceptionFormatter.Invoke(ex)));
            }
        }

        private void BindOptions()
        {
            try
            {
                Binding b = ScrollHolder.Call(StringLookup.GetString(7317));
                AudioMixer.Invoke(b, AppStartup.CurrentOptions.GeneralOptions);
                Holder104.Invoke(b, (BindingMode)ValueLookup.GetValue(1540));
                BindingExpressionBase be = RegistrySlot061.Invoke(checkBoxOption1, ToggleButton.IsCheckedProperty, b);
                b = ScrollHolder.Call(StringLookup.GetString(7334));
                AudioMixer.Invoke(b, AppStartup.CurrentOptions.GeneralOptions);
                Holder104.Invoke(b, (BindingMode)ValueLookup.GetValue(1544));
                BindingExpressionBase be2 = RegistrySlot061.Invoke(checkBoxOption2, ToggleButton.IsCheckedProperty, b);
                b = ScrollHolder.Call(StringLookup.GetString(7353));
                AudioMixer.Invoke(b, AppStartup.CurrentOptions.GeneralOptions);
                Holder104.Invoke(b, (BindingMode)ValueLookup.GetValue(1548));
                BindingExpressionBase be3 = RegistrySlot061.Invoke(checkBoxOption3, ToggleButton.IsCheckedProperty, b);
                LumaFilter.Invoke(checkBoxOption3, Holder032.Invoke(AppStartup.CurrentOptions.GeneralOptions));
                Holder064.Invoke(checkBoxPreloadComponents,
                    new bool?(RendaNia.StartupRegistryManager.IsRegistryChecked(Holder040.Call(AppStartup.GetCompanyName(), StringLookup.GetString(3626), AppStartup.GetProductName()))));
                this.FillLanguages();
            }
            catch (Exception ex)
            {
                throw Holder031.Call(Holder036.Call(StringLookup.GetString(7394), ExceptionFormatter.Invoke(ex)));
            }
        }

        private void FillLanguages()
        {
            try
            {
                Holder012.Invoke(JsonTokenizer.Invoke(this.comboBoxLanguage));
                ObservableCollection<ComboBoxItem> items = RegistrySlot119.Call();
                GlyphRun.Invoke(this.comboBoxLanguage, items);
                List<LanguageEntry> appCultures = AppStartup.BootstrapperInstance.GetEntries();
                foreach (LanguageEntry app in appCultures)
                {
                    ComboBoxItem comboBoxItem = RegistrySlot011.Call();
                    RegistrySlot037.Invoke(comboBoxItem, app.Language);
                    ResultHolder.Invoke(items, comboBoxItem);
                    if (RegistrySlot142.Call(Holder070.Invoke(AppStartup.CurrentOptions.GeneralOptions), app.FileName))
                    {
                        Holder078.Invoke(comboBoxLanguage, comboBoxItem);
                    }
                }
            }
            catch (Exception ex)
            {
                throw Holder031.Call(Holder036.Call(StringLookup.GetString(7465), ExceptionFormatter.Invoke(ex)));
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (this.okClicked)
            {
                AppStartup settings = TaskRunner.Call() as AppStartup;
                settings.LoadSettingsFile();
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.okClicked = ValueLookup.GetValue(1552) != 0;
            AppStartup settings = TaskRunner.Call() as AppStartup;
            settings.SaveSettingsFile();
            if (this.languageChanged)
            {
                MainWindow2 mainView = RegistrySlot122.Invoke(TaskRunner.Call()) as MainWindow2;
                mainView.DisposePanels();
            }
            RegistrySlot012.Call(this, new bool?(ValueLookup.GetValue(1556) != 0));
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
        }

        private void comboBoxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.isInitializing)
            {
                foreach (LanguageEntry cultureInfo in AppStartup.BootstrapperInstance.GetEntries())
                {
                    if (RegistrySlot142.Call(cultureInfo.Language, DataMapper.Invoke(RegistrySlot035.Invoke((ComboBoxItem)LongHolder.Invoke(this.comboBoxLanguage)))))
                    {
                        RegistrySlot124.Invoke(AppStartup.CurrentOptions.GeneralOptions, cultureInfo.FileName);
                    }
                }
                this.languageChanged = ValueLookup.GetValue(1560) != 0;
            }
        }

        private void checkBoxPreloadComponents_Checked(object sender, RoutedEventArgs e)
        {
            string keyName = Holder040.Call(AppStartup.GetCompanyName(), StringLookup.GetString(3626), AppStartup.GetProductName());
            string valueName = GridSnapper.Call(Holder144.Call(Holder099.Invoke(RegistrySlot031.Invoke(Holder004.Call()))));
            List<string> culturesToShowChange = RegistrySlot118.Call();
            RegistrySlot103.Invoke(culturesToShowChange, StringLookup.GetString(7536));
            if (!RendaNia.StartupRegistryManager.SetStartupProjectRegistry(keyName, valueName, culturesToShowChange))
            {
                Logger.Record(new LogEntry(TraceBuffer.FindValue(StringLookup.GetString(7549)), (LogEntry.EventType)ValueLookup.GetValue(1564)));
                RegistrySlot041.Invoke(e, ValueLookup.GetValue(1568) != 0);
            }
        }

        private void checkBoxPreloadComponents_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!RendaNia.StartupRegistryManager.RemoveStartupProjectRegistry(Holder040.Call(AppStartup.GetCompanyName(), StringLookup.GetString(3626), AppStartup.GetProductName())))
            {
                Logger.Record(new LogEntry(TraceBuffer.FindValue(StringLookup.GetString(7549)), (LogEntry.EventType)ValueLookup.GetValue(1572)));
                RegistrySlot041.Invoke(e, ValueLookup.GetValue(1576) != 0);
            }
        }
    }
}
