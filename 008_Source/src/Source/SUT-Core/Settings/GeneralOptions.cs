using App;

namespace SUT.Settings
{
   using System;
   using System.Windows;

    [Serializable]
    public class GeneralOptions
    {
        public GeneralOptions()
        {
            
        }

        public GeneralOptions(bool runningTests)
        {
            // Each flag is true for any nonzero looked-up value.
            this.AutoClose = ValueLookup.Get(1944) != 0;
            this.AutoScan = ValueLookup.Get(1948) != 0;
            // The value is truncated to a byte before becoming a Visibility. WPF defines only
            // Visible, Hidden and Collapsed.
            this.CheckForUpdatesVisibility = (Visibility)(byte)ValueLookup.Get(1952);
            this.AutomaticUpdateCheck = ValueLookup.Get(1956) != 0;
        }

        public bool AutoClose 
        { 
            get; 
            set; 
        }

        public bool AutoScan 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Neither constructor sets Language or BrandFileCreationDate, so both stay null until
        /// assigned.
        /// </summary>
        public string Language 
        { 
            get; 
            set; 
        }

        public string BrandFileCreationDate
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="System.Windows.Visibility"/>
        /// </summary>
        public Visibility CheckForUpdatesVisibility
        {
            get;
            set;
        }

        public bool AutomaticUpdateCheck 
        { 
            get; 
            set; 
        }
    }
}
