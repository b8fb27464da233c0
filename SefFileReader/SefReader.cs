/*
 * Reads a SEF file, or takes its text, and removes every carriage return so the \n-based patterns
 * can match. It then builds either a SefHeader or a full SefFile.
 */
using System;
using System.IO;

namespace SefFileReader
{
    public static class SefReader
    {
        public static SefHeader ParseSefFileHeader(string path) => ParseSefStringHeader(File.ReadAllText(path));
        public static SefHeader ParseSefStringHeader(string SefString) => new SefHeader(SefString.Replace("\r", string.Empty));
        public static SefFile ParseSefFile(string path) => ParseSefString(File.ReadAllText(path));
        public static SefFile ParseSefString(string SefString) => new SefFile(SefString.Replace("\r", string.Empty));

    }
}
