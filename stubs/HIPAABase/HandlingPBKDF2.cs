// Stand-in for the base library's sign-in store (HIPAABase.SharedResources.HandlingPBKDF2): it holds no stored sign-ins.
namespace HIPAABase.SharedResources
{
    public static class HandlingPBKDF2
    {
        /// <summary>
        /// The stand-in keeps no stored sign-ins, so there is nothing to migrate.
        /// </summary>
        public static void MigrateIfNecessary()
        {
        }
    }
}
