using System;
using System.IO;
using System.Reflection;

namespace Protocol {
  internal class EmbeddedAssemblyLoader {
    private static readonly Assembly embeddedAssembly;

    private static string GetResourceKey(Assembly assembly) {
      string text = assembly.FullName;
      int num = text.IndexOf(',');
      if (num >= 0) {
        text = text.Substring(0, num);
      }
      return text + '&';
    }

    internal static void EnsureInitialized() {
    }

    private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args) {
      if (EmbeddedAssemblyLoader.embeddedAssembly != null) {
        foreach (string value in EmbeddedAssemblyLoader.embeddedAssembly.GetManifestResourceNames()) {
          if (args.Name.Contains(value))
            return EmbeddedAssemblyLoader.embeddedAssembly;
        }
        return null;
      }
      return EmbeddedAssemblyLoader.embeddedAssembly;
    }

    private static Assembly OnResourceResolve(object sender, ResolveEventArgs args) {
      Assembly executingAssembly = Assembly.GetExecutingAssembly();
      string text = EmbeddedAssemblyLoader.GetResourceKey(executingAssembly);
      if (args.Name == text) {
        Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(text);
        byte[] array = ResourceDecoder.DecryptResource(0, manifestResourceStream);
        return System.Reflection.Assembly.Load(array);
      }
      return null;
    }
    
    static EmbeddedAssemblyLoader() {
      AppDomain currentDomain = AppDomain.CurrentDomain;
      currentDomain.AssemblyResolve += EmbeddedAssemblyLoader.OnAssemblyResolve;
      currentDomain.ResourceResolve += EmbeddedAssemblyLoader.OnResourceResolve;
      Assembly executingAssembly = Assembly.GetExecutingAssembly();
      string value = EmbeddedAssemblyLoader.GetResourceKey(executingAssembly);
      EmbeddedAssemblyLoader.embeddedAssembly = System.Reflection.Assembly.Load(value);
    }
 }
}
