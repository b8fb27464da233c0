/*
 * Runs the installer's Install and then Commit with one shared state table, for all users and with
 * a target folder. It checks the file association written under HKCU\Software\Classes: the .837
 * and .TA1 extensions point to one ProgID, whose icon and open command are built from targetDir.
 */
using System.Collections;
using System.Configuration.Install;
using CustomActionExtensions2;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    [Collection("Registry")]
    public class ExtensionsInstallerTests
    {
        [Fact]
        public void CommitRegistersTheFileAssociations()
        {
            var installer = new ExtensionsInstaller { Context = new InstallContext() };
            installer.Context.Parameters["AllUsers"] = "1";
            installer.Context.Parameters["targetDir"] = @"C:\Program Files\HCE";
            var state = new Hashtable();
            installer.Install(state);
            installer.Commit(state);

            const string classes = @"HKEY_CURRENT_USER\Software\Classes\";
            // Registry.GetValue with an empty value name reads the key's default value, and gives
            // the null passed in when the key is missing.
            Assert.Equal("HIPAASuite.EdiFile.edi", Registry.GetValue(classes + ".837", "", null));
            Assert.Equal("HIPAASuite.EdiFile.edi", Registry.GetValue(classes + ".TA1", "", null));
            Assert.Equal(@"C:\Program Files\HCE\256x256-icon.ico", Registry.GetValue(classes + @"HIPAASuite.EdiFile.edi\DefaultIcon", "", null));
            Assert.Equal(@"""C:\Program Files\HCE\Compliance_Editor.exe"" ""%1"" automatic-extension-shell-invocation",
                Registry.GetValue(classes + @"HIPAASuite.EdiFile.edi\shell\open\command", "", null));
        }
    }
}
