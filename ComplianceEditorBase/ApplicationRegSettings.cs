using ComplianceEditorBase.Classes;
using HIPAABase;
using System;
using System.Reflection;

namespace ComplianceEditorBase
{
    /// <summary>
    /// The compliance editor's settings, each a value of the same name under the registry key of
    /// RegistryComplienceEditor. Every read goes to the registry, so a change made there (by a
    /// dialog or by hand) is seen by the next read.
    /// </summary>
    public class ApplicationRegSettings
    {
        public static ApplicationRegSettings Instance { get; } = new ApplicationRegSettings();

        private readonly RegistryBase _reg = RegistryComplienceEditor.GetRegistryWrapper();

        private ApplicationRegSettings()
        {
        }

        public string CompliantPath => _reg.StringValue(nameof(CompliantPath));
        public string NonCompliantPath => _reg.StringValue(nameof(NonCompliantPath));
        // "copy", "move" or "delete"; any other value leaves the file where it is.
        public string CompliantActionToTake => _reg.StringValue(nameof(CompliantActionToTake));
        public string NonCompliantActionToTake => _reg.StringValue(nameof(NonCompliantActionToTake));
        public string OutputDirectoryForBatching => _reg.StringValue(nameof(OutputDirectoryForBatching));
        public int BatchSize => Convert.ToInt32(_reg[nameof(BatchSize)]);
        public bool UpdateICN => _reg.BooleanValue(nameof(UpdateICN));
        public bool UpdateFGCN => _reg.BooleanValue(nameof(UpdateFGCN));
        public bool UpdateTSCN => _reg.BooleanValue(nameof(UpdateTSCN));
        public bool GroupTSResult => _reg.BooleanValue(nameof(GroupTSResult));
        public bool GenerateACK => _reg.BooleanValue(nameof(GenerateACK));
        public bool DontGenerateSubdir => _reg.BooleanValue(nameof(DontGenerateSubdir));
        public bool NOCLRFInACK => _reg.BooleanValue(nameof(NOCLRFInACK));
        public bool AllowPartialAcceptance => _reg.BooleanValue(nameof(AllowPartialAcceptance));
        // The 999 AK901 code of a partly accepted group.
        public string PartialAcceptanceCode999 => _reg.StringValue(nameof(PartialAcceptanceCode999));
        public string Dir999Path => _reg.StringValue(nameof(Dir999Path));
        public string DirTA1Path => _reg.StringValue(nameof(DirTA1Path));
        // The TA105 note code of a rejected interchange.
        public string DefaultTA1RejectionCode => _reg.StringValue(nameof(DefaultTA1RejectionCode));

        /// <summary>
        /// Writes each setting as "Name = value" to the console.
        /// </summary>
        public void PrintSettings()
        {
            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                Console.WriteLine($"{property.Name} = {property.GetValue(this)}");
            }
        }
    }
}
