/*
 * Runs the RevitManifestRegistration entry point in-process against two fake Revit products, 2012
 * and 2016, whose add-in folders sit under a fresh temporary root named in REVIT_PRODUCTS. xUnit
 * builds a new instance per test, so each test gets its own root, and Dispose deletes that root
 * recursively. The register test captures console output and checks the written manifest, while
 * the unregister test checks removal and then a repeat.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace RevitManifestRegistration.Tests
{
    public class ProgramTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly string revit2012, revit2016, manifest2016;

        public ProgramTests()
        {
            revit2012 = Path.Combine(root, "2012");
            revit2016 = Path.Combine(root, "2016");
            manifest2016 = Path.Combine(revit2016, "ATLExport2016.addin");
            Directory.CreateDirectory(revit2012);
            Environment.SetEnvironmentVariable("REVIT_PRODUCTS", "2012=" + revit2012 + ";2016=" + revit2016);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        static void Run(params string[] args)
        {
            // The arguments go inside an object array because Invoke takes one object per
            // parameter, and the entry point takes a single string array.
            Assembly.Load("RevitManifestRegistration").EntryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void RegisterWritesManifestForMatchingYearOnly()
        {
            var console = new StringWriter();
            TextWriter stdout = Console.Out;
            Console.SetOut(console);
            try
            {
                // The first argument ends in a double quote, yet the assertions expect plain root
                // joined with the dll name.
                Run(root + "\"", "2016");
            }
            finally
            {
                Console.SetOut(stdout);
            }

            XElement addIn = XElement.Load(manifest2016).Element("AddIn");
            Assert.Equal(root + "\\ATL65Export.dll", (string)addIn.Element("Assembly"));
            Assert.Equal("Revit.SDK.ATLExport.Command", (string)addIn.Element("FullClassName"));
            Assert.Equal("GARDENOR_", (string)addIn.Element("VendorId"));
            // The 2012 folder exists but must stay empty, so only the year given on the command
            // line gets a manifest.
            Assert.Empty(Directory.GetFiles(revit2012));
            Assert.Contains("Saving to " + revit2016 + "\\ATLExport2016.addin", console.ToString());
        }

        [Fact]
        public void UnregisterRemovesManifestAndSkipsMissingOne()
        {
            Run(root, "2016");
            Run("-U", "2016");
            Assert.False(File.Exists(manifest2016));
            // This passes only if unregistering when no manifest exists throws nothing.
            Run("-U", "2016");
        }
    }
}
