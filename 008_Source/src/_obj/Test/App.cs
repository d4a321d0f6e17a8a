/*
 * Runs the WPF application's startup and shutdown. Startup picks an external resource
 * configuration file beside the executable, records the command-line arguments and shows a splash
 * screen. It then resolves the settings path, loads settings and merged resource dictionaries, and
 * pushes values from those resources into device scanning and the options. All instances share
 * static state: the settings and localization managers, the argument list, the temporary-file list
 * and the exit code. The argument list is filled in App_Startup, so HasDebugFlag and
 * IsDebugEnabled only see arguments after that. LoadApplicationResources must run before the
 * methods that read this.Resources, and exit deletes temporary files, saves settings, rotates the
 * log and sets the process exit code.
 */
namespace App
{
    public partial class AppStartup : System.Windows.Application
    {
        /// <summary>
        /// LoadApplicationResources compares against this exact name to choose the plain XML reader
        /// path.
        /// </summary>
        internal const string XamlConfigurationFileName = "appconf.xaml";
        /// <summary>
        /// Checked before the XAML name at startup, so if both files exist the binary one is used.
        /// </summary>
        private const string BinaryConfigurationFileName = "appconf.bin";
        /// <summary>
        /// Empty means no external configuration, so only the embedded dictionaries get merged.
        /// </summary>
        private string configurationFileName;
        /// <summary>
        /// Gates the scan for the extraction option in App_Startup.
        /// </summary>
        private bool processArguments;
        private System.Windows.SplashScreen splashScreen;
        private static string copyright;
        private static System.Collections.Generic.List<string> temporaryFiles;

        public AppStartup()
        {
            this.configurationFileName = string.Empty;
            this.processArguments = true;
        }

        /// <summary>
        /// Assigned only in App_Startup and only when HasDebugFlag is false; otherwise it stays
        /// null.
        /// </summary>
        public System.Windows.SplashScreen Splash
        {
            get
            {
                return this.splashScreen;
            }

            private set
            {
                this.splashScreen = value;
            }
        }
        /// <summary>
        /// Reported by Application_Exit; App_Startup may overwrite it from the "WindowHeight"
        /// resource, and it stays 3 if that assignment fails.
        /// </summary>
        private static int exitCode = 3;

        /// <summary>
        /// Keeps the arguments in their original order and case; later checks lowercase each entry
        /// before comparing.
        /// </summary>
        private static System.Collections.Generic.List<string> cachedFileList = new System.Collections.Generic.List<string>();

        /// <summary>
        /// App_Startup replaces two looked-up tokens in this path with the entry assembly's company
        /// and product names, so the final location depends on those attributes.
        /// </summary>
        private static string settingsFilePath = string.Concat(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"\DRAVEVIO\ServiceUtility3\Settings.xml");

        private static SettingsManager settingsManager = new SettingsManager();
        private static LocalizationManager localizationManager = new LocalizationManager();

        private void App_Startup(object sender, System.Windows.StartupEventArgs e)
        {
            // Created first so any code can register files, and Application_Exit can iterate it.
            AppStartup.TemporaryFiles = new System.Collections.Generic.List<string>();

            if(System.IO.File.Exists(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, BinaryConfigurationFileName)))
            {
                this.configurationFileName = BinaryConfigurationFileName;
            }
            else if(System.IO.File.Exists(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, XamlConfigurationFileName)))
            {
                this.configurationFileName = XamlConfigurationFileName;
            }
            else
            {
                this.configurationFileName = string.Empty;
            }

            // Registered before the logging calls below that use TraceBuffer.FindValue and
            // TraceBuffer.Localize.
            TraceBuffer.RegisterDefaults();
            for (int i = 0; i < e.Args.Length; i++)
            {
                // The match ignores case, so "/T" also shows the version box and ends the process
                // with code 0 before any settings are loaded; that argument is never cached.
                if(string.Equals(e.Args[i].ToLower(), "/t"))
                {
                    System.Windows.MessageBox.Show(string.Concat(AppStartup.GetProductName(), StringLookup.GetString(289), AppStartup.GetFileVersion()));
                    System.Environment.Exit(0);
                }

                AppStartup.cachedFileList.Add(e.Args[i]);
            }

            // Must follow the argument loop, because HasDebugFlag reads the list that loop fills.
            if (!this.HasDebugFlag)
            {
                this.Splash = new System.Windows.SplashScreen(StringLookup.GetString(310));
                // Show(true) lets WPF close the splash automatically once the application has
                // loaded.
                this.Splash.Show(true);
            }

			// Replace the placeholders of the settings path with the company and product name.
			if(AppStartup.GetCompanyName() != string.Empty)
			{
				// When the company attribute is empty, the token stays in the path unchanged.
				AppStartup.settingsFilePath = AppStartup.settingsFilePath.Replace(StringLookup.GetString(331), AppStartup.GetCompanyName());
			}

			if(AppStartup.GetProductName() != string.Empty)
			{
				AppStartup.settingsFilePath = AppStartup.settingsFilePath.Replace(StringLookup.GetString(348), AppStartup.GetProductName());
			}

			// The load result is kept so ApplyDebugMode runs only when settings actually loaded.
			bool hasLoadFiles = (AppStartup.settingsManager.LoadSettings(AppStartup.settingsFilePath) == true);
			this.LoadApplicationResources();

			// Add the devices to communicate with.
			this.RegisterDeviceIdentifications();

			if(hasLoadFiles == true)
			{
				// Runs after the settings load, so a "DebugMode" resource overrides the loaded
				// Language.
				this.ApplyDebugMode();
			}

            this.ApplyResourceSettings();

            if(!this.HasDebugFlag)
            {
                AppLog.LogStartup();
            }

			// Extract the default configuration to the given directory and exit.
			if(this.processArguments)
			{
				// When an argument matches the option, the next argument is the target directory.
				// A trailing option with no directory is ignored, and a failed extraction lets
				// startup continue.
				for(int i = 0; i < AppStartup.CachedFileList.Count; i++)
				{
					if(string.Equals(AppStartup.CachedFileList[i].ToLowerInvariant(), StringLookup.GetString(367)))
					{
						if(AppStartup.CachedFileList.Count > (i + 1))
						{
							string targetDirectory = AppStartup.CachedFileList[i + 1];
							if(AppStartup.settingsManager.ExtractConfiguration(targetDirectory))
							{
								// Settings are written explicitly before the process ends here.
								this.SaveSettingsFile();
								System.Environment.Exit(0);
							}
						}
					}
				}
			}

			try
			{
				// A failure is logged as an error and startup continues.
				AppStartup.localizationManager.Initialize();
			}
			catch(System.Exception ex)
			{
				Logger.Dispatch(new LogEntry(string.Concat(TraceBuffer.FindValue("Failed to process hardware.xml."), TraceBuffer.Localize(ex.Message)), LogEntry.EventType.Error));
			}
			
			try
			{
				AppStartup.Copyright = (string)System.Windows.Application.Current.Resources["Title"];
				AppStartup.ExitCode = (int)System.Windows.Application.Current.Resources["WindowHeight"];
			}
			catch(System.Exception ex)
			{
				Logger.Dispatch(new LogEntry(string.Concat(TraceBuffer.FindValue("Failed to assign Title or WindowHeight."), TraceBuffer.Localize(ex.Message)), LogEntry.EventType.Warning));
			}
        }
        


        /// <summary>
        /// Order: temporary files are removed first, then settings are saved and the log rotated,
        /// and the exit code is set last.
        /// </summary>
        private void Application_Exit(object sender, System.Windows.ExitEventArgs e)
        {
			this.DeleteTemporaryFiles();
			
			bool hasDataInSettingsFile = AppStartup.settingsManager.SaveSettings(AppStartup.settingsFilePath);
			AppLog.RotateLog();
			e.ApplicationExitCode = AppStartup.exitCode;
        }
        /// <summary>
        /// Each delete has its own try, so one locked or failing file does not stop the rest from
        /// being attempted.
        /// </summary>
        private void DeleteTemporaryFiles()
        {
			foreach(string fileName in AppStartup.TemporaryFiles)
			{
				try
				{
					System.IO.File.Delete(fileName);
				}
				catch(System.Exception)
				{
					// Do nothing.
				}
			}
		}



		/// <summary>
		/// Appends every element of the looked-up resource array to the device manager's
		/// identifications without checking for existing entries. A missing key returns null and
		/// adds nothing, and each element must be a DeviceIdentification for the foreach cast.
		/// </summary>
		private void RegisterDeviceIdentifications()
		{
			System.Array deviceIdentifications = (System.Array)this.Resources[StringLookup.GetString(462)];
			if(deviceIdentifications != null)
			{
				foreach(DeviceScan.DeviceIdentification di in deviceIdentifications)
				{
					DeviceScan.DeviceManager.DeviceIdentifications.Add(di);
				}
			}
		}

        /// <summary>
        /// Copies the text of the "DebugMode" resource into the general options' Language; settings
        /// stay untouched when the key is absent.
        /// </summary>
        private void ApplyDebugMode()
        {
			object debugMode = null;

			debugMode = this.Resources["DebugMode"];

			if(debugMode != null)
			{
				AppStartup.settingsManager.Options.GeneralOptions.Language = debugMode.ToString();
			}
        }
		/// <summary>
		/// Reads the same "DebugMode" resource as ApplyDebugMode and returns its text, or "" when
		/// absent.
		/// </summary>
		public string GetGeneralOptionsText()
		{
			object debugMode = null;

			debugMode = this.Resources["DebugMode"];

			if(debugMode != null)
			{
				return debugMode.ToString();
			}

			return "";
		}

		/// <summary>
		/// The timeout must parse as a ushort (0 to 65535): "1500" sets 1500, while "70000" or
		/// "abc" fails TryParse and keeps the current value. The removal limit is passed on as
		/// unparsed text. The third value must be a Visibility member name such as "Collapsed",
		/// matched case-sensitively by Enum.Parse.
		/// </summary>
		private void ApplyResourceSettings()
		{
			object resourceDeviceResponsiveTimeout = null;
			resourceDeviceResponsiveTimeout = this.Resources["DeviceResponsiveTimeout"];

			ushort newDeviceResponsiveTimeout = default(ushort);
			if (resourceDeviceResponsiveTimeout != null)
			{
                if (ushort.TryParse(resourceDeviceResponsiveTimeout.ToString(), out newDeviceResponsiveTimeout))
                {
                    DeviceScan.DeviceManager.DeviceResponsiveTimeout = newDeviceResponsiveTimeout;
                }
			}

			resourceDeviceResponsiveTimeout = this.Resources["DeviceInactiveRemovalLimit"];
			if (resourceDeviceResponsiveTimeout != null)
			{
				DeviceScan.DeviceManager.DeviceInactiveRemovalLimit = resourceDeviceResponsiveTimeout.ToString();
			}

			resourceDeviceResponsiveTimeout = this.Resources[StringLookup.GetString(564)];
			if (resourceDeviceResponsiveTimeout != null)
			{
				AppStartup.settingsManager.Options.GeneralOptions.CheckForUpdatesVisibility = (System.Windows.Visibility)System.Enum.Parse(typeof(System.Windows.Visibility), resourceDeviceResponsiveTimeout.ToString());
			}
		}
        /// <summary>
        /// Attempt to load the application resource configuration from the external file.
        /// </summary>
        private void LoadApplicationResources()
        {
            try
            {
                this.Resources.Clear();

				// Apply the default resource dictionary for the stylesheet.
				System.IO.Stream resourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(StringLookup.GetString(615));
				System.Windows.ResourceDictionary resourceDictionary = (System.Windows.ResourceDictionary)System.Windows.Markup.XamlReader.Load(resourceStream);
				// WPF checks the last added merged dictionary first, so the configuration file
				// overrides this stylesheet and the final embedded dictionary overrides both.
				this.Resources.MergedDictionaries.Add(resourceDictionary);
            
                if(!string.Equals(this.configurationFileName, string.Empty))
                {
                    if(System.IO.File.Exists(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, this.configurationFileName)))
                    {
						this.processArguments = true;

						System.Xml.XmlReader configurationReader = null;
						// The XAML file gets a date check and is read directly as XML.
						if(string.Equals(this.configurationFileName, XamlConfigurationFileName))
						{
							// Check the age of the configuration file.
							AppStartup.settingsManager.CheckConfigurationDate();

							configurationReader = System.Xml.XmlReader.Create(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, this.configurationFileName));
						}
						else if(string.Equals(this.configurationFileName, BinaryConfigurationFileName))
						{
							string optimizedConfigurationFilename = StringLookup.GetString(880);
							// The binary file is read through an XmlFileReader built from a
							// transformed looked-up string; its output feeds XmlReader.Create, and
							// the file reader is closed afterwards.
							XmlFileReader hardwareOptimizer = new XmlFileReader(StringEncoder.Transform(optimizedConfigurationFilename));
							configurationReader = System.Xml.XmlReader.Create(hardwareOptimizer.Read(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, this.configurationFileName)));

							hardwareOptimizer.Close();
						}
						else
						{
							throw new System.Exception(string.Concat(this.configurationFileName, "Unknown extension of application resource configuration file. - "));
						}

						// Any exception here skips to the catch, so the final embedded dictionary
						// is then not merged.
						System.Windows.ResourceDictionary configurationDictionary = (System.Windows.ResourceDictionary)System.Windows.Markup.XamlReader.Load(configurationReader);
						this.Resources.MergedDictionaries.Add(configurationDictionary);
                    }
                }

				System.IO.Stream resourceStreamTwo = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(StringLookup.GetString(974));
				System.Windows.ResourceDictionary resourceDictionaryTwo = (System.Windows.ResourceDictionary)System.Windows.Markup.XamlReader.Load(resourceStreamTwo);
				this.Resources.MergedDictionaries.Add(resourceDictionaryTwo);
            }
            catch(System.Exception ex)
            {
                // The "Message" placeholder in the localized text is replaced with the
                // configuration file name.
                Logger.Dispatch(new LogEntry(string.Concat(TraceBuffer.FindValue("Failed to load the configuration file.").Replace("Message", this.configurationFileName), TraceBuffer.Localize(ex.Message)), LogEntry.EventType.Warning));
            }
        }


        public void SaveSettingsFile()
        {
            // The save result is discarded; callers get no success signal.
            bool success = AppStartup.settingsManager.SaveSettings(AppStartup.settingsFilePath);
        }

        public void LoadSettingsFile()
        {
            bool success = AppStartup.settingsManager.LoadSettings(AppStartup.settingsFilePath);
        }

        /// <summary>
        /// Applies the same company and product token replacement as the settings path. The path is
        /// rebuilt on every call, including each read of LogFilePath.
        /// </summary>
        public static string BuildLogPath()
        {
            string appNameSetting = string.Concat(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), StringLookup.GetString(1064));

            if (AppStartup.GetCompanyName() != string.Empty)
            {
                appNameSetting = appNameSetting.Replace(StringLookup.GetString(331), AppStartup.GetCompanyName());
            }

            if (AppStartup.GetProductName() != string.Empty)
            {
                appNameSetting = appNameSetting.Replace(StringLookup.GetString(348), AppStartup.GetProductName());
            }
            return appNameSetting;
        }

        /// <summary>
        /// Returns the first AssemblyCompanyAttribute of the entry assembly, or an empty string
        /// when there is none.
        /// </summary>
        public static string GetCompanyName()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();

            string currentVersionSignerName = string.Empty;

            object[] assemblyCompanyAttributes = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
            if(assemblyCompanyAttributes != null)
            {
                if (assemblyCompanyAttributes.Length > 0)
                {
                    System.Reflection.AssemblyCompanyAttribute assemblyCompany = assemblyCompanyAttributes[0] as System.Reflection.AssemblyCompanyAttribute;

                    if (assemblyCompany != null)
                        currentVersionSignerName = assemblyCompany.Company;
                }
            }
            return currentVersionSignerName;
        }

        /// <summary>
        /// Same lookup pattern for AssemblyProductAttribute; the empty result leaves path tokens
        /// unreplaced.
        /// </summary>
        public static string GetProductName()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();

            string productName = string.Empty;

            object[] assemblyTitleAttributes = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
            if(assemblyTitleAttributes != null)
            {
                if (assemblyTitleAttributes.Length > 0)
                {
                    System.Reflection.AssemblyProductAttribute assemblyTitle = assemblyTitleAttributes[0] as System.Reflection.AssemblyProductAttribute;

                    if (assemblyTitle != null)
                        productName = assemblyTitle.Product;
                }
            }
            return productName;
        }

        /// <summary>
        /// Same lookup pattern for AssemblyFileVersionAttribute; the text is shown by the "/t"
        /// argument.
        /// </summary>
        public static string GetFileVersion()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();

            string productName = string.Empty;

            object[] assemblyFileVersionAttributes = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), false);
            if(assemblyFileVersionAttributes != null)
            {
                if (assemblyFileVersionAttributes.Length > 0)
                {
                    System.Reflection.AssemblyFileVersionAttribute assemblyFileVersionAttribute = assemblyFileVersionAttributes[0] as System.Reflection.AssemblyFileVersionAttribute;

                    if (assemblyFileVersionAttribute != null)
                        productName = assemblyFileVersionAttribute.Version;
                }
            }
            return productName;
        }

        /// <summary>
        /// Filled at startup from the "Title" resource.
        /// </summary>
        public static string Copyright
        {
            get
            {
                return AppStartup.copyright;
            }

            set
            {
                AppStartup.copyright = value;
            }
        }

        /// <summary>
        /// True when any cached argument equals "sut.config" ignoring case; for example,
        /// "SUT.Config" matches. When true, the splash screen and startup logging are skipped.
        /// </summary>
        public bool HasDebugFlag
        {
            get
            {
                foreach (string file in AppStartup.CachedFileList)
                {
                    if (string.Equals(file.ToLowerInvariant(), "sut.config"))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public static System.Collections.Generic.List<string> CachedFileList
        {
            get
            {
                return AppStartup.cachedFileList;
            }
        }

        /// <summary>
        /// Needs both non-null debug options and an argument that starts with a looked-up prefix
        /// after culture-sensitive lowercasing.
        /// </summary>
        public static bool IsDebugEnabled
        {
            get
            {
                if (AppStartup.CurrentOptions.DebugOptions == null)
                {
                    return false;
                }

                foreach (string file in AppStartup.cachedFileList)
                {
                    if (file.ToLower().StartsWith(StringLookup.GetString(1118)))
                    {
                        return true;
                    }
                }
                return false;
			}
        }

        /// <summary>
        /// Exposes the shared settings manager's options, so changes made here are what
        /// Application_Exit saves.
        /// </summary>
        public static SUT.Settings.Options CurrentOptions
        {
            get
            {
                return AppStartup.settingsManager.Options;
            }
        }

        public static LocalizationManager BootstrapperInstance
		{
			get
			{
				return AppStartup.localizationManager;
			}
		}

		/// <summary>
		/// Write-only; the value takes effect when Application_Exit copies it into the exit
		/// arguments.
		/// </summary>
		public static int ExitCode
		{
			set
			{
				AppStartup.exitCode = value;
			}
		}

        public static string LogFilePath
        {
            get
            {
                return AppStartup.BuildLogPath();
            }
        }

        /// <summary>
        /// App_Startup replaces this with a fresh list, so entries added earlier are not deleted at
        /// exit.
        /// </summary>
        public static System.Collections.Generic.List<string> TemporaryFiles
        {
            get
            {
                return AppStartup.temporaryFiles;
            }

            set
            {
                AppStartup.temporaryFiles = value;
            }
        }        
    }
}
