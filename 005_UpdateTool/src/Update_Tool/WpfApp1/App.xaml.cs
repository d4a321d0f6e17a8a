using System;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using ToolUpdater;
using System.Reflection;


namespace App.Setup
{
    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }

    public partial class UpdaterApp : System.Windows.Application
    {
        static Settings settings = null;
        private OptionKind exitCode;
        static UpdateChecker updateFileList = null;
        private static Mutex mutex;
        private string arg0 = "./Resources/Test";

        /// <summary>
        /// Any exception here, including one from the checker scan or settings load, shows a
        /// message box and exits with UnhandledException.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                if (!AreWeUniqueInstance())
                {
                    // is another app running?
                    exitCode = OptionKind.AnotherInstanceRunning;
                    // Environment.Exit ends the process at once, so nothing after it in this
                    // method runs.
                    Environment.Exit((int)exitCode);
                }

                string arg1 = String.Empty;

                // The first argument is the settings path and is required. An optional second one
                // replaces the default list path in arg0. With three or more arguments the default
                // is kept.
                if (e.Args.Length < 1)
                {
                    exitCode = OptionKind.WrongArgumentCount;
                    Environment.Exit((int)exitCode);
                }

                arg1 = e.Args[0];
                if (e.Args.Length == 2)
                {
                    arg0 = e.Args[1];
                }

                // The checker is built and scanned before settings are loaded. At this point there
                // is no main window, so the binding step is skipped.
                updateFileList = new UpdateChecker(arg0);
                updateFileList.Refresh();

                settings        = SettingsReader.LoadSettings(arg1);
            }
            catch (Exception ex)
            {
                MessageBoxResult m = MessageBox.Show("Application failed to start: " + ex.Message.ToString());
                exitCode = OptionKind.UnhandledException;
                Environment.Exit((int)exitCode);
            }
        }
        #region CheckUnique
        /// <summary>
        /// The mutex name ends with the entry assembly's folder name, so copies in differently
        /// named folders do not block each other.
        /// </summary>
        static bool AreWeUniqueInstance()
        {
            string ecentialApplicationSettings = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            DirectoryInfo d = new DirectoryInfo(ecentialApplicationSettings);
            string appName = d.Name;
            bool fc;



            // The handle is kept in a static field so the named mutex stays alive for the process
            // lifetime. Ownership is released at once, but the open handle still makes a later
            // instance get fc == false.
            mutex = new System.Threading.Mutex(true, "9A4B53A3-FDA8-4FEA-BAD5-" + appName, out fc);
            if (fc)
            {
                mutex.ReleaseMutex();
            }
            return fc == true;
        }
        #endregion
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            e.ApplicationExitCode = (int)exitCode;
        }
        static public UpdateChecker Checker
        {
            get { return updateFileList; }
        }
        static public Settings CurrentSettings
        {
            get { return settings; }
        }
    }

    internal class AssemblyResolver
    {
        private static readonly Assembly thisAssembly;
        /// <summary>
        /// This runs on the first call to Initialize. The handlers are registered before the
        /// Assembly.Load below, and thisAssembly is still null then, so
        /// CurrentDomain_AssemblyResolve returns null for any request that load raises.
        /// </summary>
        static AssemblyResolver()
        {
            // register the ResolveEventHandlers
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(CurrentDomain_ReflectionOnlyAssemblyResolve);

            Assembly exeAssembly = Assembly.GetEntryAssembly();
            string resourceName = FullAssemblyName(exeAssembly);
            thisAssembly = Assembly.Load(resourceName);
        }

        internal static void Initialize()
        {
        }

        static Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly exeAssembly = Assembly.GetEntryAssembly();
            string resourceName = FullAssemblyName(exeAssembly);
            // Only names starting with the entry assembly's short name plus '&' are served from
            // the embedded resource. All other names fall through to null.
            if (args.Name.StartsWith(resourceName))
            {
                System.IO.Stream resFilestream = exeAssembly.GetManifestResourceStream(resourceName);
                byte[] ba = AssemblyKeyLoader.DecryptPayload(0, resFilestream);
                return Assembly.Load(ba);
            }
            return null;
        }


        static string FullAssemblyName(Assembly assembly)
        {
            string name = assembly.FullName;
            int index = name.IndexOf(',');
            if (index >= 0)
            {
                name = name.Substring(0, index);
            }
            return name + '&';
        }

        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (thisAssembly != null)
            {
                // thisAssembly is returned for a request whose full name exactly matches one of
                // its manifest resource names. Otherwise null lets normal probing fail.
                foreach (string resourceName in thisAssembly.GetManifestResourceNames())
                {
                    if (resourceName.Equals(args.Name))
                    {
                        return thisAssembly;
                    }
                }
                return null;
            }
            else
                return thisAssembly;
        }
    }
}
