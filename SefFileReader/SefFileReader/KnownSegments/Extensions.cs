using System;
using System.Linq;

namespace SefFileReader.SefFileReader.KnownSegments
{
    public static class Extensions
    {
        /// <summary>
        /// Finds the nth occurrence, counting from startIndex; nth starts at 1, and -1 means fewer
        /// than nth matches.
        /// </summary>
        public static int IndexOfNth(this string input, string value, int startIndex, int nth)
        {
            if (nth < 1) throw new NotSupportedException("Param 'nth' must be greater than 0!");
            if (nth == 1) return input.IndexOf(value, startIndex);
            var idx = input.IndexOf(value, startIndex);
            if (idx == -1) return -1;
            // Searching from idx + 1 lets overlapping matches count, so "aaa" holds "aa" twice.
            return IndexOfNth(input, value, idx + 1, --nth);
        }
        public static int IndexOfNth(this string input, char value, int startIndex, int nth)
        {
            if (nth < 1) throw new NotSupportedException("Param 'nth' must be greater than 0!");
            if (nth == 1) return input.IndexOf(value, startIndex);
            var idx = input.IndexOf(value, startIndex);
            if (idx == -1) return -1;
            return IndexOfNth(input, value, idx + 1, --nth);
        }

        /// <summary>
        /// endIndex is exclusive; startIndex equal to endIndex counts over an empty range and
        /// returns 0.
        /// </summary>
        public static int OccurancesAtRange(this string input, int startIndex, int endIndex, char c) => input.Substring(startIndex, endIndex - startIndex).Count(s => s.Equals(c));
        public static string SubstringTillClosingBrackets(this string input, int startIndex, char opening, char closing)
        {
            // Counts openings up to the first closing, then takes that many closings, and one more
            // while the range holds more openings; "[a[b]c]" from 0 gives 2 openings and returns
            // the whole string, as does "[a[b][c]d]". Missing a closing makes Substring throw.
            var openingCount = input.Substring(startIndex,input.IndexOf(closing,startIndex) - startIndex+1).Count(c => c.Equals(opening));
            var closingIndex = input.IndexOfNth(closing, startIndex, openingCount);
            while (input.OccurancesAtRange(startIndex, closingIndex + 1, opening) > openingCount)
                closingIndex = input.IndexOfNth(closing, startIndex, ++openingCount);
            return input.Substring(startIndex, closingIndex +1 - startIndex);
        }


    }
}
