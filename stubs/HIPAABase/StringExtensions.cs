// Stand-in for the base library's string helpers (HIPAAUtilities): TrimEnd with a string suffix.
namespace HIPAAUtilities
{
    public static class StringExtensions
    {
        /// <summary>
        /// Removes the suffix from the end as often as it repeats, so "C:\in\\" gives "C:\in".
        /// </summary>
        public static string TrimEnd(this string value, string suffix)
        {
            while (!string.IsNullOrEmpty(suffix) && value.EndsWith(suffix))
            {
                value = value.Substring(0, value.Length - suffix.Length);
            }
            return value;
        }
    }
}
