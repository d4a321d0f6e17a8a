/*
 * Hooks the application domain's assembly resolution so that a request for a certain assembly is
 * answered from bytes embedded as a manifest resource in the executing assembly. Registration
 * happens in the static constructor, which the runtime runs before the first use of any static
 * member; Warmup exists only to trigger that. The first handler matches requests against the
 * resource names of the loaded core assembly, the second loads the embedded assembly whose
 * resource name is built by GetExecutableName.
 */
using System;
using System.Linq;
using System.Reflection;
using System.IO;

namespace App
{
    internal class AssemblyResolver
    {
        /// <summary>
        /// Both handlers are registered before the load below, because that load may itself raise
        /// AssemblyResolve.
        /// </summary>
        static AssemblyResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve +=
                new ResolveEventHandler(ResolveCoreNameDifferences);
            AppDomain.CurrentDomain.AssemblyResolve +=
                new ResolveEventHandler(ResolveAssemblies);
            Assembly asmCurrent = Assembly.GetExecutingAssembly();
            string executableName = GetExecutableName(asmCurrent);
            // While this load resolves, s_coreAssembly is still null, so
            // ResolveCoreNameDifferences returns null and only ResolveAssemblies can supply the
            // assembly.
            s_coreAssembly = Assembly.Load(executableName);
        }

        static readonly System.Reflection.Assembly s_coreAssembly;

        /// <summary>
        /// Calling this empty method forces the static constructor to run.
        /// </summary>
        internal static void Warmup()
        {
        }

        private static Assembly
        ResolveAssemblies
	(Object sender,
         ResolveEventArgs args)
        {
            Assembly asmCurrent = Assembly.GetExecutingAssembly();
            string resourceName = GetExecutableName(asmCurrent);

            // Uses a substring match, so any requested name containing the resource name is served
            // from the embedded stream.
            if (args.Name.Contains(
                resourceName))
            {
                using (Stream stream =
                    asmCurrent.GetManifestResourceStream(resourceName))
                {
                    byte[] block = new byte[stream.Length];
                    stream.Read(block, 0, block.Length);

                    return Assembly.Load(block);
                }
            }

            return null;
        }

        private static string
        GetExecutableName
	(Assembly assembly)
        {
            string name = assembly.FullName;
            int offset = name.IndexOf(',');

            if (offset >= 0)
            {
                name = name.Substring(0, offset);
            }

            // Keeps only the simple name and appends a trailing '&'; for example, "Core,
            // Culture=neutral" becomes "Core&".
            return name + '&';
        }

        private static Assembly
        ResolveCoreNameDifferences
	(Object sender,
         ResolveEventArgs args)
        {
            // Returns the core assembly only when the requested full name equals one of its
            // manifest resource names; in every other case the result is null.
            if ((object)s_coreAssembly != null)
            {
                foreach (string assemblyName in
                    s_coreAssembly.GetManifestResourceNames())
                {
                    if (assemblyName == args.Name)
                    {
                        return s_coreAssembly;
                    }
                }

                return null;
            }

            return s_coreAssembly;
        }
    }
}
