// Stand-in for the base library's Windows console allocation (HIPAAUtilities.ConsoleAllocationServices): under Mono the process's terminal already is its console.
namespace HIPAAUtilities
{
    public static class ConsoleAllocationServices
    {
        /// <summary>
        /// Nothing to allocate: the standard streams already reach the terminal.
        /// </summary>
        public static void CreateConsole()
        {
        }

        public static void ShowConsole()
        {
        }

        public static void OverrideRedirection()
        {
        }
    }
}
