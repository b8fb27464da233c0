/*
 * Parses SEF text into a header and the transaction set names listed under .SETS.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SefFileReader
{
    public class SefFile
    {
        public SefHeader Header { get; set; }

        public List<string> SupportedTransactionSets { get; set; }


        public SefFile(string SefString)
        {
            this.Header = new SefHeader(SefString);
            // Singleline lets the match span lines up to the first '.'; each nonblank line yields
            // its text before '=', and no match yields an empty list.
            this.SupportedTransactionSets = Regex.Match(SefString, SefRegExpr.SETS_SEGMENT, RegexOptions.Singleline).Groups[1].Value
                .Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Substring(0, l.IndexOf('='))).ToList();
        }
    }



}
