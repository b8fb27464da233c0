// Stand-in for the base library's licence classes (HIPAABase.License): a licence server that refuses every licence.
using System;
using System.Windows.Forms;

namespace HIPAABase.License
{
    /// <summary>
    /// The stand-in has no licence server, so no key, setting, date or environment makes a
    /// licence valid and no feature is licensed.
    /// </summary>
    public class ProgramLicense
    {
        internal const string Caption = "HIPAA Compliance Editor licence";
        internal const string Refusal = "No valid licence for HIPAA Compliance Editor was found. Please contact support.";

        internal bool IsValid => false;

        public bool Feature1_004IsLicensed => IsValid;

        /// <summary>
        /// Logs the refusal and returns true when the command line must not run.
        /// </summary>
        public bool CheckIncorrectLicenseInCmd(ILog log)
        {
            if (IsValid)
            {
                return false;
            }
            log.ErrorMessage(Refusal, Caption);
            return true;
        }
    }

    public static class ProgramLicenseCreator
    {
        /// <summary>
        /// The licence reads nothing from the log or the registry wrapper.
        /// </summary>
        public static ProgramLicense LicenseComplianceEditor(ILog log, RegistryBase registryWrapper) => new ProgramLicense();
    }

    public class ProgramLicenseChecker
    {
        private readonly ProgramLicense _license;
        private readonly ILog _log;

        /// <summary>
        /// commandLine and onLicenseChanged are kept by the caller's contract only: a licence is
        /// never accepted, so nothing changes and nothing is called back.
        /// </summary>
        public ProgramLicenseChecker(ProgramLicense license, bool commandLine, ILog log, Action onLicenseChanged)
        {
            _license = license;
            _log = log;
        }

        public Form MainForm { get; set; }

        /// <summary>
        /// Shows the licence prompt when no valid licence is found; true means the program must
        /// not start.
        /// </summary>
        public bool ShowLicenseOnStartIfNeeded()
        {
            if (_license.IsValid)
            {
                return false;
            }
            Console.WriteLine(ProgramLicense.Refusal);
            MessageBox.Show(MainForm, ProgramLicense.Refusal, ProgramLicense.Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return true;
        }

        public void CheckLicenseValidationResultsForCommandLine()
        {
            if (!_license.IsValid)
            {
                _log.ErrorMessage(ProgramLicense.Refusal, ProgramLicense.Caption);
            }
        }
    }
}
