using System;
using System.Reflection;

namespace App
{
	public class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}

	internal class AssemblyResolver
	{
		private static readonly System.Reflection.Assembly resourceAssembly;

		/// <summary>
		/// Both resolve handlers are hooked before the Assembly.Load below, so that load can be
		/// served from the embedded resource; hooking them afterwards would leave it unresolved.
		/// </summary>
		static AssemblyResolver()
		{
			AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(CurrentDomain_ResourceResolve);
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolveEmbeddedResource);

			var entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
			var resourceName = GetResourceName(entryAssembly);

			resourceAssembly = System.Reflection.Assembly.Load(resourceName);
		}

		public AssemblyResolver()
		{
		}

		internal static void Initialize()
		{
		}

		static System.Reflection.Assembly CurrentDomain_AssemblyResolveEmbeddedResource(object sender, ResolveEventArgs args)
		{
			var entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
			var resourceName = GetResourceName(entryAssembly);
			// Matched by substring because args.Name is the full display name, with version and
			// culture after the simple name.
			if (args.Name.Contains(resourceName))
			{
				var resourceStream = entryAssembly.GetManifestResourceStream(resourceName);
				// The resource bytes are decoded with key 0 before being loaded as an assembly.
				byte[] assemblyBytes = StreamPayloadDecoder.DecodePayload(0, resourceStream);
				return Assembly.Load(assemblyBytes);
			}
			return null;
		}

		static string GetResourceName(System.Reflection.Assembly assembly)
		{
			var fullName = assembly.FullName;
			var commaIndex = fullName.IndexOf(',');
			if (commaIndex >= 0)
			{
				fullName = fullName.Substring(0, commaIndex);
			}
			return fullName + '&';
		}

		/// <summary>
		/// Returns the resource assembly only when it declares a manifest resource with exactly the
		/// requested name, otherwise null.
		/// </summary>
		static System.Reflection.Assembly CurrentDomain_ResourceResolve(object sender, ResolveEventArgs args)
		{
			if (resourceAssembly != null)
			{
				foreach (string resourceName in resourceAssembly.GetManifestResourceNames())
				{
					if (resourceName.Equals(args.Name))
					{
						return resourceAssembly;
					}
				}
				return null;
			}
			return resourceAssembly;
		}
	}
}
