namespace App
{
   using SUT;
   using System;
   using System.IO;
   using System.Windows;
   using System.Windows.Media;
   using System.ComponentModel;

    /// <summary>
    /// 
    /// Class used to define a step like "Erasing file" or "Transferring File X/Y (50%)"
    /// 
    /// </summary>
    public class StepStatusViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region Private Members
        
        /// <summary>
        /// Stores the SUT Step <see cref="Choice"/>
        /// </summary>
        private readonly Choice step;
        #pragma warning disable 67
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        #pragma warning restore 67
        
        /// <summary>
        /// Stores the current step status <see cref="Priority"/>
        /// </summary>
        private Priority status = (Priority)ValueLookup.Get(1916);
        
        #endregion
        
        #region Constructors
        
        /// <summary>
        /// The step is fixed for the instance's lifetime. The status starts from a ValueLookup
        /// value, not default(Priority), and changes only through State.
        /// </summary>
        public StepStatusViewModel(Choice step)
        {
            this.step = step;
        }
        
        #endregion
        
        #region Private methods

        /// <summary>
        /// Convert the Step enum to an informative text <see cref="Choice"/>
        /// </summary>
        /// <returns>The <see cref="System.String"/> equivalent of the step enum</returns>
        private string GetStepInfo() 
        { 
            // Any Choice value not listed here throws. Info calls this on every read, so a binding
            // on Info would get that exception.
            switch (this.step)
            {
                case Choice.First:
                    // Text is fetched through the bootstrapper on each call, so it reflects
                    // whatever the bootstrapper returns at read time.
                    return AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(8917));
                case Choice.Second:
                    return AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(8954));
                case Choice.Third:
                    return AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(8991));
                case Choice.Fourth:
                    return AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(8555));
                case Choice.Fifth:
                    return AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(9028));
                default:
                    throw new Exception(StringLookup.Get(9065));
            }
        }      

        /// <summary>
        /// Convert the status to an informative text <see cref="Priority"/>
        /// </summary>
        /// <returns>The <see cref="System.String"/> equivalent of the status</returns>
        private string GetStatusMessage() 
        { 
            // As with the step text, an unlisted Priority value throws here on every StatusMessage
            // read.
            switch (this.status)
            {
                case Priority.Low:
                    return AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(2988));
                case Priority.Normal:
                    return AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(9108));
                case Priority.High:
                    return AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(3025));
                case Priority.Critical: 
                    return AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(9145));
                default:
                    throw new Exception(StringLookup.Get(9182));
            }
        }
        
        #endregion
        
        #region Public properties
        
        /// <summary>
        /// Gets the step <see cref="Choice"/>
        /// </summary>
        public Choice StepEnum
        {
            get
            {
                return this.step;
            }
        }

        /// <summary>
        /// Gets the step informative text
        /// </summary>
        public string Info
        {
            get
            {
                return this.GetStepInfo();
            }
        }

        /// <summary>
        /// Gets the status informative text
        /// </summary>
        public string StatusMessage
        {
            get
            {
                return this.GetStatusMessage();
            }
        }
       
        /// <summary>
        /// Gets or sets the status of the step
        /// </summary>
        public Priority State
        {
            get
            {
                return this.status;
            }

            set
            {
                // The field is updated before notifying, so handlers that read back see the new
                // value.
                this.status = value;
                // Both notifications fire only when a handler is attached. They name two looked-up
                // property strings, raised one after the other.
                if (this.propertyChanged != null)
                {
                    this.propertyChanged(this, new PropertyChangedEventArgs(StringLookup.Get(9213)));
                    this.propertyChanged(this, new PropertyChangedEventArgs(StringLookup.Get(9236)));
                }
            }
        }

        /// <summary>
        /// Gets the brush for the current status <see cref="System.Windows.Media.SolidColorBrush"/>
        /// </summary>
        public System.Windows.Media.SolidColorBrush StatusColor 
        { 
            get
            {
                // The checks run in order: the looked-up Priority gives red, default(Priority)
                // gives green, and every other value gets a color from three looked-up bytes.
                if (this.status == (Priority)ValueLookup.Get(1900))
                {
                    return new SolidColorBrush(Colors.Red);
                }
                if (this.status == default(Priority))
                {
                    return new SolidColorBrush(Colors.Green);
                }
                // The cast truncates each channel value to a byte.
                return new SolidColorBrush(Color.FromRgb((byte)ValueLookup.Get(1904), (byte)ValueLookup.Get(1908), (byte)ValueLookup.Get(1912)));
            }
        }
     
        #endregion

        #region INotifyPropertyChanged members
        
        /// <inheritdoc/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged 
        {
            // Synchronized locks on the instance, so concurrent add and remove calls cannot
            // interleave and drop a handler.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add 
            {
                #pragma warning disable 420
                this.propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Combine(this.propertyChanged, value);
                #pragma warning restore 420
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove 
            {
                #pragma warning disable 420
                this.propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Remove(this.propertyChanged, value);
                #pragma warning restore 420
            }
        }
        #endregion
    }
}
