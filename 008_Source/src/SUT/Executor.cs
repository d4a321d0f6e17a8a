/*
 * Loads an assembly stored as a manifest resource of the executing assembly and hands it to the
 * runtime's resolve events. The static constructor hooks both events, then loads the resource
 * bytes into a static field; the empty Initialize exists so that calling it runs that constructor
 * first.
 */
using System.Reflection;
using System;
using System.IO;
using System.Windows;

namespace App
{
    internal class AssemblyLoader
    {
        #region Private Members

        private static readonly Assembly _embeddedAssembly;

        /// <summary>
        /// Both handlers are attached before the load, so any resolve request raised while loading
        /// the embedded bytes already reaches them.
        /// </summary>
        static AssemblyLoader()
        {
            // Add a hook into AssemblyResolve event.
            AppDomain.CurrentDomain.AssemblyResolve +=
                new ResolveEventHandler(OnResolveEmbeddedAssembly);

            // Add a hook into ReflectionOnlyAssemblyResolve event.
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve +=
                new ResolveEventHandler(OnReflectionOnlyResolve);

            // Load the embedded assembly.
            var curAssembly = Assembly.GetExecutingAssembly();
            var dllName = GetAssemblyName(curAssembly);
            using (Stream ms = curAssembly.GetManifestResourceStream(dllName))
            {
                byte[] embeddedAssembly = new byte[ms.Length];
                ms.Read(embeddedAssembly, 0, embeddedAssembly.Length);
                _embeddedAssembly = Assembly.Load(embeddedAssembly);
            }
        }

        private static Assembly OnReflectionOnlyResolve(object sender, ResolveEventArgs args)
        {
            var curAssembly = Assembly.GetExecutingAssembly();
            var dllName = GetAssemblyName(curAssembly);
            // Compares the whole resource name, trailing '&' included, so only a request for
            // exactly that string is served.
            if (args.Name.Equals(dllName))
            {
                Stream ms = curAssembly.GetManifestResourceStream(dllName);
                byte[] embeddedAssembly = new byte[ms.Length];
                ms.Read(embeddedAssembly, 0, embeddedAssembly.Length);
                return Assembly.ReflectionOnlyLoad(embeddedAssembly);
            }
            return null;
        }

        private static string GetAssemblyName(Assembly curAssembly)
        {
            // Take care for assembly name format, not like 'Text, Version=1.0.0.0, Culture=neutral, PublicKeyToken=4266243f46f5bfcf'
            var name = curAssembly.FullName;
            var indx = name.IndexOf(',');
            if (indx >= 0)
                name = name.Substring(0, indx);

            return name + '&';
        }

        private static Assembly OnResolveEmbeddedAssembly(object sender, ResolveEventArgs args)
        {
            // Until the static field is set this falls through and returns null; after that, the
            // loaded assembly is returned only when the requested name equals one of its own
            // resource names.
            if (_embeddedAssembly != null)
            {
                foreach (var resourceName in _embeddedAssembly.GetManifestResourceNames())
                    if (resourceName == args.Name)
                        return _embeddedAssembly;
                return null;
            }
            return _embeddedAssembly;
        }

        #endregion

        #region Public Members

        internal static void Initialize()
        {
        }

        #endregion
    }
}
