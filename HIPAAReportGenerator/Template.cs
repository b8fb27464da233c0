/*
 * Selects which embedded Word and Excel template the generator loads.
 */
namespace HIPAAReportGenerator
{
    public enum Template
    {
        ComplianceCheckSummary = 0,
        AdvancedReporting834 = 1
    }
}
