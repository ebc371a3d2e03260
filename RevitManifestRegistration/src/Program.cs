/*
 * Registers a command add-in with installed Revit products, or removes it, by writing or deleting
 * a .addin manifest in each matching product's all-users add-in folder. Unless the first argument
 * is "-U", Main builds one manifest holding a single command that points at ATL65Export.dll inside
 * the given folder. It then saves that manifest for every installed product whose version equals
 * the second argument. With "-U", it deletes that manifest file for matching products instead.
 * productMatchesVersion decides which products qualify and addinFilename supplies the per-version
 * file name, so the two must cover the same versions.
 */
using System;
using System.IO;

using Autodesk.RevitAddIns;


namespace RevitManifestRegistration
{

    class Program
    {

        /// <summary>
        /// Writes a diagnostic message to the console, one line each.
        /// </summary>
        static void message(string text)
        {
            Console.WriteLine(text);
        }

   

        static void Main(string[] args)
        {
            // Echoes every argument with its index, e.g. args {"C:\Dir", "2012"} logs "Main :   0
            // : C:\Dir   1 : 2012".
            string sdebug = "Main :";
            for (int i = 0; i < args.Length; i++)
            {

                   sdebug += "   " + i + " : " + args[i];
            }
            message(sdebug);

                
            // Both modes read args[0] and args[1], so at least two arguments are needed; any first
            // argument other than "-U" is taken as the DLL folder.
            if (args[0] != "-U")
            {
                string path = args[0];
                string version = args[1];

                string filename;

                // A trailing double quote is dropped before the DLL name is appended, e.g. C:\Dir"
                // becomes C:\Dir\ATL65Export.dll.
                if (path.EndsWith("\""))
                {
                  
                    filename = path.Substring(0, path.Length-1) + "\\ATL65Export.dll";
                }
                else
                {
                    filename = path + "\\ATL65Export.dll";
                }
                message("Filename = " + filename);


                message("Creating manifest and add commands start ...");
                
                RevitAddInManifest manifest = new RevitAddInManifest();
                
                // A new GUID is generated on each run, so every install writes the command with a
                // different id.
                RevitAddInCommand command = new RevitAddInCommand(
                                                                 filename,
                                                                 Guid.NewGuid(),
                                                                 "Revit.SDK.ATLExport.Command",
                                                                 "GARDENOR_"
                                                                 );

                command.Description = "Export to Artlantis Render-Studio 6.5 ATL format";
                command.Text = "@Export to Artlantis Render-Studio 6.5";
                command.LanguageType = LanguageType.DotNet;
                command.VisibilityMode = VisibilityMode.NotVisibleInMacro;
                command.LongDescription = "LongDescription";

                manifest.AddInCommands.Add(command);

                message("Creating manifest and add commands end");


                message("Creating addin files start ...");
                foreach (RevitProduct product in RevitProductUtility.GetAllInstalledRevitProducts())
                {
                    message("Installed product = " + product.Name);

                    if (productMatchesVersion(product, version))
                    {
                        string allUsersAddinFolder = product.AllUsersAddInFolder;
                        if (!Directory.Exists(allUsersAddinFolder))
                        {
                            Directory.CreateDirectory(allUsersAddinFolder);
                        }

                        // Saving is skipped if the folder still does not exist after the create
                        // attempt.
                        if (Directory.Exists(allUsersAddinFolder))
                        {
                            allUsersAddinFolder = allUsersAddinFolder + "\\" + addinFilename(product);
                            message("Saving to " + allUsersAddinFolder);
                            manifest.SaveAs(allUsersAddinFolder);
                        }
                    }
                }
                message("Creating addin files end");
            }
            else
            {
                message("Removing addin files start ...");
                string version = args[1];
  
                foreach (RevitProduct product in RevitProductUtility.GetAllInstalledRevitProducts())
                {
                    // Only matching products are touched, and a manifest that is already absent is
                    // simply skipped because deletion is guarded by Exists.
                    if (productMatchesVersion(product, version))
                    {
                        string allUsersAddinFolder = product.AllUsersAddInFolder;
                        allUsersAddinFolder = allUsersAddinFolder + "\\" + addinFilename(product);

                        FileInfo fileInf = new FileInfo(allUsersAddinFolder);
                        
                        if (fileInf.Exists)
                        {
                            fileInf.Delete();
                         }

                    }
                }
                message("Removing addin files end");
            }

            message("Main exit");
            
        }

        /// <summary>
        /// Matches only the exact strings "2011", "2012" and "2016" against the product's version;
        /// any other string, such as "2013", matches no product, so Main then writes or removes
        /// nothing.
        /// </summary>
        static bool productMatchesVersion(RevitProduct product, string version)
        {
           if (version.CompareTo("2011") == 0 && product.Version == RevitVersion.R2011)
              return true;

           if (version.CompareTo("2012") == 0 && product.Version == RevitVersion.R2012)
              return true;
           
           if (version.CompareTo("2016") == 0 && product.Version == RevitVersion.R2016)
               return true;
           
           return false;
        }

        /// <summary>
        /// Install and removal both build the path from this name, so removal finds the file that
        /// install wrote for the same version.
        /// </summary>
        static string addinFilename(RevitProduct product)
        {
            if (product.Version == RevitVersion.R2011)
               return "ATLExport2011.addin";
                 
            if (product.Version == RevitVersion.R2012)
               return "ATLExport2012.addin";
            
            if (product.Version == RevitVersion.R2016)
               return "ATLExport2016.addin";
           
           return "";
        }

    }
}
