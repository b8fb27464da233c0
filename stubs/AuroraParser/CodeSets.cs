// Stand-in for the X12 parser library (HIPAAsuite.AuroraParser.CodeSets and .Licensing_Modules namespaces): code sets from CSV files, supported versions, the key holder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace HIPAAsuite.AuroraParser.CodeSets
{
    public enum CsvFileEnum
    {
        ICD10CM,
        ICD10PCS,
        CPT_HCPCS,
        NDC,
        ICD9CM,
        ICD9PCS,
        FSC,
        ANS_RESPONSE
    }

    /// <summary>
    /// Loads code sets from &lt;name&gt;.csv files in a CodeSets folder beside the program; a set whose file is missing
    /// stays unloaded, and the validator checks no code against it.
    /// </summary>
    public class CsvLoader
    {
        public static CsvLoader Instance { get; } = new CsvLoader();

        private readonly ConcurrentDictionary<string, HashSet<string>> _codeSets = new ConcurrentDictionary<string, HashSet<string>>();
        private Task _loading = Task.CompletedTask;

        private CsvLoader()
        {
        }

        /// <summary>
        /// Starts reading each named code set, taking the code from the given column (0-based).
        /// </summary>
        public void StartLoading(Dictionary<string, int> codeSetColumns)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CodeSets");
            _loading = Task.WhenAll(codeSetColumns.Select(p => Task.Run(() => Load(Path.Combine(folder, p.Key + ".csv"), p.Key, p.Value))));
        }

        public Task WaitUntilLoadedAsync() => _loading;

        private void Load(string path, string name, int column)
        {
            if (!File.Exists(path))
                return;
            var codes = new HashSet<string>();
            foreach (string line in File.ReadLines(path))
            {
                string[] cells = line.Split(',');
                if (column < cells.Length)
                    codes.Add(Normalize(cells[column]));
            }
            _codeSets[name] = codes;
        }

        public bool IsLoaded(string codeSet) => _codeSets.ContainsKey(codeSet);

        /// <summary>
        /// Whether a loaded code set holds the code; dots, dashes, quotes and case are ignored.
        /// </summary>
        public bool Contains(string codeSet, string code) => _codeSets.TryGetValue(codeSet, out var codes) && codes.Contains(Normalize(code));

        private static string Normalize(string code) => code.Trim().Trim('"').Replace(".", "").Replace("-", "").ToUpperInvariant();
    }

    public enum APFFileEnum
    {
        APF_000400,
        APF_000400_8040,
        APF_000500,
        APF_001010,
        APF_001010_099,
        APF_002030,
        APF_003020,
        APF_003030,
        APF_003070,
        APF_004010
    }

    /// <summary>
    /// Records the X12 versions, besides 005010, whose functional groups the validator accepts.
    /// </summary>
    public static class APFFactory
    {
        private static readonly HashSet<string> _versions = new HashSet<string> { "005010" };

        /// <summary>The accepted GS08 prefixes, such as "005010" and, after Initialize(APF_004010), "004010".</summary>
        public static IEnumerable<string> SupportedVersions
        {
            get { lock (_versions) return _versions.ToList(); }
        }

        public static void Initialize(APFFileEnum file)
        {
            lock (_versions)
                _versions.Add(file.ToString().Substring(4, 6));
        }
    }
}

namespace HIPAAsuite.AuroraParser.Licensing_Modules
{
    /// <summary>
    /// Keeps the key it is given; it licenses nothing.
    /// </summary>
    public static class L
    {
        public static string Key { get; private set; }

        public static void C(string key) => Key = key;
    }
}
