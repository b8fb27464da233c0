/*
 * Regex patterns for SEF text, written for \n line ends; group 1 of INI_EXPR and SETS_SEGMENT
 * holds what SefHeader and SefFile read.
 */
namespace SefFileReader
{
    internal static class SefRegExpr
    {
        internal static readonly string VERSION_EXPR = @"\.VER (.*?)\n";
        internal static readonly string INI_EXPR = @"\.INI\n(.*?)\n";
        internal static readonly string PRIVATE = @"\.PRIVATE (.*?)\W([\w\W]*?)\W\.(\S*?)\n";
        internal static readonly string PUBLIC = @"\.PUBLIC([\w\W]+)";
        internal static readonly string PUBLIC_SEGMENTS = @"([A-Z]+)\W([\w\W]*?)$\W\.";
        internal static readonly string PUBLIC_LAST_SEGMENT = @"\.([A-Z]+)\W([\w\W]*)$\W\.([A-Z]*?)$\W([\w\W]*)";
        internal static readonly string SETS_SEGMENT = @"\.SETS(.*?)\.";
        /// <summary>
        /// Matches '+' or '-', then digits, then the text up to the first ']', e.g. "-12[AB]".
        /// </summary>
        internal static readonly string SEGMENT = @"(\+|-)(\d+)\[(.*?)]";
    }
}
