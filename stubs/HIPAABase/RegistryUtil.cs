// Stand-in for the base library's registry helpers (HIPAAUtilities.SimpleRegistry): the suite's shared key and its migration.
using HIPAABase;

namespace HIPAAUtilities.SimpleRegistry
{
    public static class RegistryUtil
    {
        /// <summary>
        /// The suite's shared key, HKCU\Software\HIPAAsuite\Shared.
        /// </summary>
        public static RegistryBase GetRegistryWrapper() => RegistryBase.GetInstance("Shared");
    }

    public static class RegistryMigrationWrapper
    {
        /// <summary>
        /// Settings of the stand-in have only ever lived under HKCU\Software\HIPAAsuite, so
        /// there is nothing to move.
        /// </summary>
        public static void CheckIfRegistryUsingTopLevel()
        {
        }
    }
}
