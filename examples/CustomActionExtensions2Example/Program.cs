using System;
using System.Collections;
using System.Configuration.Install;
using CustomActionExtensions2;

// Does the installer's part: hands the custom action its two parameters, then runs Install and Commit.
class Program
{
    static void Main(string[] args)
    {
        var installer = new ExtensionsInstaller();
        installer.Context = new InstallContext();
        installer.Context.Parameters["AllUsers"] = "1";
        installer.Context.Parameters["targetDir"] = args.Length > 0 ? args[0] : @"C:\Program Files\HIPAA Compliance Editor\";
        var state = new Hashtable();
        installer.Install(state);
        installer.Commit(state);
        Console.WriteLine("File associations registered.");
    }
}
