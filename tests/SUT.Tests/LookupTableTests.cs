using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace SUT.Tests
{
    public class LookupTableTests
    {
        private static string RepositoryRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "SUT.csproj")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        // The source files that SUT.csproj compiles
        private static IEnumerable<string> BuiltSources(string root)
        {
            XDocument project = XDocument.Load(Path.Combine(root, "SUT.csproj"));
            foreach (XElement item in project.Descendants("Compile"))
            {
                string include = (string)item.Attribute("Include");
                if (include == null || include.StartsWith("$"))
                    continue;
                string path = Path.Combine(root, include);
                string dir = Path.GetDirectoryName(path);
                string pattern = Path.GetFileName(path);
                SearchOption option = SearchOption.TopDirectoryOnly;
                if (dir.EndsWith("**"))
                {
                    dir = Path.GetDirectoryName(dir);
                    option = SearchOption.AllDirectories;
                }
                foreach (string file in Directory.GetFiles(dir, pattern, option))
                    yield return file;
            }
        }

        [Fact]
        public void EveryOffsetTheProgramReadsIsInItsTable()
        {
            Assembly program = typeof(App.OffsetTable).Assembly;
            Regex call = new Regex(@"\b(StringLookup|ValueLookup|ConfigReader|ResourceLookup|EmbeddedReader|EncodedStrings)\.(\w+)\((\d+)\)");
            List<string> missing = new List<string>();
            foreach (string file in BuiltSources(RepositoryRoot()))
            {
                foreach (Match match in call.Matches(File.ReadAllText(file)))
                {
                    Type reader = program.GetType("App." + match.Groups[1].Value) ?? program.GetType("CommUtils." + match.Groups[1].Value);
                    MethodInfo method = reader.GetMethod(match.Groups[2].Value, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, new[] { typeof(int) });
                    try
                    {
                        method.Invoke(null, new object[] { int.Parse(match.Groups[3].Value) });
                    }
                    catch (TargetInvocationException)
                    {
                        missing.Add(Path.GetFileName(file) + ": " + match.Value);
                    }
                }
            }
            Assert.Empty(missing);
        }
    }
}
