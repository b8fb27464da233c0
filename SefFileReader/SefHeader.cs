/*
 * Reads the SEF header from the line right after .INI by splitting it on commas into name,
 * functional group version, agency, implementation and description. It throws when that line is
 * not found, and any field past the end of the split stays null.
 */
using System;
using System.Text.RegularExpressions;

namespace SefFileReader
{
    public class SefHeader
    {
        public string Name { get; set; }
        public string FunctionalGroupVersion { get; set; }
        public string Agency { get; set; }
        public string StandardImplementation { get; set; }
        public string Description { get; set; }

        public SefHeader(string SefString)
        {
            Match match = Regex.Match(SefString, SefRegExpr.INI_EXPR);
            if (!match.Success) throw new Exception("Couldn't find ini segment in the the file header!");   
            // Fields are comma separated and the field at index 1 is never read.
            string[] header = match.Groups[1].Value.Split(',');
            if (header.Length != 0) Name = header[0];
            // For "A,B,C", Name is A and FunctionalGroupVersion is C, while Agency and the later
            // fields stay null.
            if (header.Length > 2) FunctionalGroupVersion = header[2];
            if (header.Length > 3) Agency = header[3];
            if (header.Length > 4) StandardImplementation = header[4];
            if (header.Length > 5) Description = header[5];
        }
    }
}
