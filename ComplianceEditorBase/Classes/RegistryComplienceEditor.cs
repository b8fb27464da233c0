using HIPAABase;

namespace ComplianceEditorBase.Classes
{
    public static class RegistryComplienceEditor
    {
        // Opened by the type initializer, so a registry that can't be opened surfaces as a
        // TypeInitializationException on first use (Main catches it).
        private static readonly RegistryBase _registry = RegistryBase.GetInstance("HIPAAComplianceEditor");

        /// <summary>
        /// The editor's settings key, HKCU\Software\HIPAAsuite\HIPAAComplianceEditor.
        /// </summary>
        public static RegistryBase GetRegistryWrapper()
        {
            return _registry;
        }
    }
}
