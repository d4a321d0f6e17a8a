using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace App.Markers
{
  internal class AssemblyResolver
  {
    // The embedded subassembly
    private static readonly Assembly SubAssembly;

    // Process static constructor to register the callbacks
    static AssemblyResolver()
    {
      AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolveCodeAssembly);
      AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(OnAssemblyResolveResourceAssembly);

      Assembly thisAssm = Assembly.GetExecutingAssembly();
      string subAssmName = GetResourceAssemblyName(thisAssm);
      SubAssembly = Assembly.Load(subAssmName);
    }

    internal static void Initialize()
    {
    }

    static Assembly OnAssemblyResolveResourceAssembly(Object sender, ResolveEventArgs args)
    {
      // Get the assembly name used for the embedded assemblies
      Assembly parentAssm = Assembly.GetExecutingAssembly();
      String subAssmName = GetResourceAssemblyName(parentAssm);

      // If you are trying to load the subassembly, load it from the embedded resource
      if (args.Name.Contains(subAssmName))
      {
        using (Stream strm = parentAssm.GetManifestResourceStream(subAssmName))
        {
          Byte[] data = new Byte[strm.Length];
          strm.Read(data, 0, data.Length);
          return Assembly.Load(data);
        }
      }

      // Give them back null if we didn't load anything
      return null;
    }

    private static String GetResourceAssemblyName(Assembly parentAssm)
    {
      String subAssmName = parentAssm.FullName;

      // Cut off the string at the first comma
      Int32 commaPos = subAssmName.IndexOf(',');
      if (commaPos >= 0)
      {
        subAssmName = subAssmName.Substring(0, commaPos);
      }

      return subAssmName + '&';
    }

    static Assembly OnAssemblyResolveCodeAssembly(Object sender, ResolveEventArgs args)
    {
      if (SubAssembly != null)
      {
        // Go through list of known full names for the assemblies
        foreach (String FullName in SubAssembly.GetManifestResourceNames())
        {
          if (String.Equals(FullName, args.Name))
          {
            return SubAssembly;
          }
        }
        return null;
      }
      else
      {
        return SubAssembly;
      }
    }
  }
}
