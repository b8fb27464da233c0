/*
 * Finds where the nth non-overlapping occurrence of a substring starts, or returns -1 when there
 * are fewer.
 */
using System.Text.RegularExpressions;

namespace EdiComplianceEditor
{
    public static class StringExtender
    {
        public static int NthIndexOf(this string target, string value, int n)
        {
            Match m = Regex.Match(target, "((" + Regex.Escape(value) + ").*?){" + n.ToString() + "}");

            // Group 2 captures each occurrence matched, so Captures[n - 1] gives the nth.
            if (m.Success)
                return m.Groups[2].Captures[n - 1].Index;
            else
                return -1;
        }
    }
}
