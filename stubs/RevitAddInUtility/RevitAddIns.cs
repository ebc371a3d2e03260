// Stand-in for Autodesk's RevitAddInUtility.dll, which no registry serves: only the members that
// RevitManifestRegistration calls. Revit itself is not rebuilt: the installed products are read from
// the environment variable REVIT_PRODUCTS, "<year>=<all-users add-in folder>;..." (unset: none).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.RevitAddIns
{
    /// <summary>
    /// Builds manifest XML from command objects, writing one AddIn element per entry of
    /// AddInCommands, in list order, when SaveAs runs; also builds a RevitProduct from each
    /// REVIT_PRODUCTS entry, and that entry's year must name a RevitVersion member.
    /// </summary>
    public enum RevitVersion { R2011, R2012, R2016 }

    public enum LanguageType { DotNet }

    public enum VisibilityMode { NotVisibleInMacro }

    public class RevitAddInCommand
    {
        readonly string assembly, fullClassName, vendorId;
        readonly Guid addInId;

        public RevitAddInCommand(string assembly, Guid addInId, string fullClassName, string vendorId)
        {
            this.assembly = assembly;
            this.addInId = addInId;
            this.fullClassName = fullClassName;
            this.vendorId = vendorId;
        }

        public string Description { get; set; }
        public string Text { get; set; }
        public LanguageType LanguageType { get; set; }
        public VisibilityMode VisibilityMode { get; set; }
        public string LongDescription { get; set; }

        internal XElement ToXml()
        {
            return new XElement("AddIn", new XAttribute("Type", "Command"),
                new XElement("Assembly", assembly),
                new XElement("AddInId", addInId),
                new XElement("FullClassName", fullClassName),
                new XElement("Text", Text),
                new XElement("Description", Description),
                new XElement("VisibilityMode", VisibilityMode),
                new XElement("LanguageType", LanguageType),
                new XElement("LongDescription", LongDescription),
                new XElement("VendorId", vendorId));
        }
    }

    public class RevitAddInManifest
    {
        public List<RevitAddInCommand> AddInCommands { get; } = new List<RevitAddInCommand>();

        /// <summary>Writes the manifest XML to path, overwriting a file of that name.</summary>
        public void SaveAs(string path)
        {
            new XElement("RevitAddIns", AddInCommands.Select(command => command.ToXml())).Save(path);
        }
    }

    public class RevitProduct
    {
        internal RevitProduct(string year, string allUsersAddInFolder)
        {
            Name = "Autodesk Revit " + year;
            Version = (RevitVersion)Enum.Parse(typeof(RevitVersion), "R" + year);
            AllUsersAddInFolder = allUsersAddInFolder;
        }

        public string Name { get; }
        public RevitVersion Version { get; }
        public string AllUsersAddInFolder { get; }
    }

    public static class RevitProductUtility
    {
        public static List<RevitProduct> GetAllInstalledRevitProducts()
        {
            string products = Environment.GetEnvironmentVariable("REVIT_PRODUCTS") ?? "";
            return products.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                           .Select(entry => entry.Split(new[] { '=' }, 2))
                           .Select(pair => new RevitProduct(pair[0], pair[1]))
                           .ToList();
        }
    }
}
