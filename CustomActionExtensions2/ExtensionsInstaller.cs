using System;
using System.Collections;
using System.Configuration.Install;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.Win32;

namespace CustomActionExtensions2
{
    /// <summary>
    /// Custom action that set Compliance Editor as default program for EDI files
    /// </summary>
    [RunInstaller(true)]
    public class ExtensionsInstaller : Installer
    {
        /// <summary>
        /// Program ID used for the EDI file associations
        /// </summary>
        private const string appId = "HIPAASuite.EdiFile.edi";

        /// <summary>
        /// Argument passed to Compliance Editor when a file is opened from the shell
        /// </summary>
        private const string argOpenFile = "automatic-extension-shell-invocation";

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ExtensionsInstaller()
        {
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// See MSDN documentation for more information.
        /// </summary>
        /// <param name="savedState">Saved state is a dictionary that has  to be saved, 
        /// because Rollback,Install, and Uninstall operate  using different instances 
        /// of the installer class. It is the  programmer's responsibility to set the 
        /// properties of the state dictionary.</param>
        public override void Commit(IDictionary savedState)
        {
            try
            {
                // The base commit runs first. If it throws, the current-user registration is
                // skipped, but the machine-wide attempt below still runs.
                base.Commit(savedState);

                // The current user and the whole machine are registered in separate try blocks, so
                // a failure on one still lets the other run. LocalMachine usually needs elevation,
                // which surfaces as a SecurityException.
                InternalCommit(Registry.CurrentUser);
            }
            catch (System.Security.SecurityException exp)
            {
                // A permission failure is reported and the machine-wide step below is still
                // attempted.
                MessageBox.Show(exp.Message, "Permission Error");
            }
            catch (Exception exp)
            {
                // InternalCommit catches its own exceptions, so in practice this handler mainly
                // sees failures from base.Commit.
                ShowServiceMessage(exp.Message + Environment.NewLine + Environment.NewLine + "Error occurs:" + Environment.NewLine + exp.StackTrace, exp.GetType().ToString());
            }

            try
            {
                InternalCommit(Registry.LocalMachine);
            }

            catch (System.Security.SecurityException exp)
            {
                MessageBox.Show(exp.Message, "Permission Error");
            }

            catch (Exception exp)
            {
                ShowServiceMessage(exp.Message + Environment.NewLine + Environment.NewLine + "Error occurs:" + Environment.NewLine + exp.StackTrace, exp.GetType().ToString());
            }
        }

        /// <summary>
        /// puts the edi extensions into the registry and set up Compliance Editor as default program for EDI files
        /// </summary>
        /// <param name="topKey">CurrentUser or LocalMachine key</param>
        private void InternalCommit(RegistryKey topKey)
        {
            try
            {
                // Both checks only test that the parameter is present. Each returns before any
                // registry write, and because this runs once per hive, the message can appear
                // twice.
                if (!Context.Parameters.ContainsKey("AllUsers"))
                {
                    MessageBox.Show("Setting HIPAA Compliance Editor the default application for EDI files failed."
                        + Environment.NewLine + "Procedure can't get install settings", "Error");
                    return;
                }
                
                if (!Context.Parameters.ContainsKey("targetDir"))
                {
                    MessageBox.Show("Setting HIPAA Compliance Editor the default application for EDI files failed."
                        + Environment.NewLine + "Procedure can't get install settings for target directory", "Error");
                    return;
                }

                // This guarantees exactly one trailing backslash before file names are appended.
                // "C:\App" and "C:\App\\" both become "C:\App\".
                string targetDir = Context.Parameters["targetDir"].TrimEnd('\\') + "\\";

                // create EdiFile associations
                RegistryKey EdiFileAssociation = topKey.OpenSubKey(@"Software\Classes\" + appId, true);
                // An existing program ID key is reused and opened writable. CreateSubKey is only
                // tried when it is absent, and a null result stops the whole registration.
                if (EdiFileAssociation == null)
                {
                    EdiFileAssociation = topKey.CreateSubKey(@"Software\Classes\" + appId);
                    if (EdiFileAssociation == null)
                    {
                        ShowServiceMessage("Can't set Compliance Editor as a default program for edi files."
                            + Environment.NewLine + "Can't create program ID registry key", "Error");
                        return;
                    }
                }

                EdiFileAssociation.CreateSubKey("DefaultIcon")?.Close();
                // The icon key is reopened writable by full path; the handle CreateSubKey returned
                // is closed at once. If that fails, the icon is silently left unset and
                // registration continues.
                RegistryKey defaultIconKey = topKey.OpenSubKey(@"Software\Classes\" + appId + @"\DefaultIcon", true);
                if (defaultIconKey != null)
                {
                    defaultIconKey.SetValue("", targetDir + "256x256-icon.ico");
                    defaultIconKey.Close();
                }
            
                EdiFileAssociation.CreateSubKey(@"shell\open\command")?.Close();
                // The default value of the program ID key is set to the ID itself.
                EdiFileAssociation.SetValue("", appId);
                EdiFileAssociation.Close();

                // set Compliance Editor as a open command for edi file extensions
                RegistryKey EdiFileOpenCommand = topKey.OpenSubKey(@"Software\Classes\" + appId + @"\shell\open\command", true);
                // Same pattern as the program ID key: open writable, create only if missing, and
                // stop on null.
                if (EdiFileOpenCommand == null)
                {
                    EdiFileOpenCommand = topKey.CreateSubKey(@"Software\Classes\" + appId + @"\shell\open\command");
                    if (EdiFileOpenCommand == null)
                    {
                        ShowServiceMessage("Can't set Compliance Editor as a default program for edi files."
                            + Environment.NewLine + "Can't create registry key with program path", "Error");
                        return;
                    }
                }

                // The open command is the quoted executable path, the clicked file as quoted "%1",
                // so paths with spaces stay one argument each, then the shell-invocation marker.
                // Example: targetDir "C:\App\" gives "C:\App\Compliance_Editor.exe" "%1"
                // automatic-extension-shell-invocation.
                EdiFileOpenCommand.SetValue("", "\"" + targetDir + "Compliance_Editor.exe\"" + " \"%1\"" + " " + argOpenFile);
                EdiFileOpenCommand.Close();

                // set Compliance Editor for all edi file extensions
                Registry.SetValue(topKey.Name + @"\Software\Classes\.edi", String.Empty, appId);
                Registry.SetValue(topKey.Name + @"\Software\Classes\.270", String.Empty, appId);
                Registry.SetValue(topKey.Name + @"\Software\Classes\.271", String.Empty, appId);
                Registry.SetValue(topKey.Name + @"\Software\Classes\.275", String.Empty, appId);
                Registry.SetValue(topKey.Name + @"\Software\Classes\.276", String.Empty, appId);
                Registry.SetValue(topKey.Name + @"\Software\Classes\.277", String.Empty, appId);
                Registry.SetValue(topKey.Name + @"\Software\Classes\.278", String.Empty, appId);
                Registry.SetValue(topKey.Name + @"\Software\Classes\.820", String.Empty, appId);
                Registry.SetValue(topKey.Name + @"\Software\Classes\.834", String.Empty, appId);
                Registry.SetValue(topKey.Name + @"\Software\Classes\.835", String.Empty, appId);
                Registry.SetValue(topKey.Name + @"\Software\Classes\.837", String.Empty, appId);
                Registry.SetValue(topKey.Name + @"\Software\Classes\.999", String.Empty, appId);
                Registry.SetValue(topKey.Name + @"\Software\Classes\.TA1", String.Empty, appId);
            }
            catch (System.Security.SecurityException exp)
            {
                MessageBox.Show(exp.Message, "Permission Error");
            }
            catch (Exception exp)
            {
                ShowServiceMessage(string.Format("{0}{1}{1}Error occurs:{1}{2}", exp.Message, Environment.NewLine, exp.StackTrace)
                    , exp.GetType().ToString());
            }
        }

        /// <summary>
        /// Show error or any service messages
        /// </summary>
        /// <param name="message"></param>
        private void ShowServiceMessage(string message, string header)
        {
            // ServiceNotification lets the box show even when the installer is not running on the
            // interactive user's desktop.
            MessageBox.Show(message, header, MessageBoxButtons.OK, MessageBoxIcon.None,
                    MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">If true, disposes all managed and unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
