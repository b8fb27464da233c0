/*
 * Checks on the real per-user registry key that SetDefaultAppSettings fills in only missing
 * values: BatchSize, set to 7 first, must stay 7, while the deleted DefaultTA1RejectionCode must
 * come back as "022".
 */
using ComplianceEditorBase;
using ComplianceEditorBase.Classes;
using HIPAABase;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit runs the Registry collection's tests one at a time, since all of them write one HKCU
    /// key.
    /// </summary>
    [Collection("Registry")]
    public class SettingsTests
    {
        [Fact]
        public void SetDefaultAppSettingsWritesMissingDefaultsAndKeepsExistingValues()
        {
            var reg = RegistryBase.GetInstance("HIPAAComplianceEditor");
            var batchSize = reg["BatchSize"];
            var rejectionCode = reg["DefaultTA1RejectionCode"];
            try
            {
                reg["BatchSize"] = 7;
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\HIPAAsuite\HIPAAComplianceEditor", true))
                {
                    key.DeleteValue("DefaultTA1RejectionCode", false);
                }

                ProgramUtil.SetDefaultAppSettings(EdiEditorLog.Instance);

                Assert.Equal(7, ApplicationRegSettings.Instance.BatchSize);
                Assert.Equal("022", ApplicationRegSettings.Instance.DefaultTA1RejectionCode);
            }
            finally
            {
                // A value that was missing before the test is left as 1000 or "022" rather than
                // deleted again.
                reg["BatchSize"] = batchSize ?? 1000;
                reg["DefaultTA1RejectionCode"] = rejectionCode ?? "022";
            }
        }
    }
}
