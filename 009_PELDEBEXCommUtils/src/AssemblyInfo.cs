using System;
using App;
using System.IO;
using System.Reflection;

namespace App
{
    internal class AssemblyResolver
    {
        private static readonly Assembly reflectionOnlyAssembly;

        static AssemblyResolver()
        {
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(OnReflectionOnlyAssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string str = GetResourceName(executingAssembly);
            reflectionOnlyAssembly = Assembly.ReflectionOnlyLoad(str);
        }

        internal static void Warmup()
        {
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string str = GetResourceName(executingAssembly);
            if (new AssemblyName(args.Name).FullName == str)
            {
                Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(str);
                byte[] buffer = new byte[Convert.ToInt32(manifestResourceStream.Length)];
                manifestResourceStream.Read(buffer, 0, buffer.Length);
                return Assembly.Load(buffer);
            }
            return null;
        }

        private static string GetResourceName(Assembly assembly)
        {
            string fullName = assembly.FullName;
            int index = fullName.IndexOf(',');
            if (index >= 0)
            {
                fullName = fullName.Substring(0, index);
            }
            return (fullName + '&');
        }

        private static Assembly OnReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (reflectionOnlyAssembly != null)
            {
                foreach (string str in reflectionOnlyAssembly.FullName.Split(new char[] { ',' }))
                {
                    if (str.Equals(new AssemblyName(args.Name).FullName))
                    {
                        return reflectionOnlyAssembly;
                    }
                }
                return null;
            }
            return reflectionOnlyAssembly;
        }
    }
}
