// Stand-in for the X12 parser library (HIPAAsuite.AuroraParser.Helpers namespace): writes transaction sets back out as interchanges, in batches, sorted by their errors, or split by loop.
using AuroraParser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace HIPAAsuite.AuroraParser.Helpers
{
    /// <summary>
    /// Output is one segment a line with the interchange's own delimiters. The update flags
    /// renumber control numbers from 1 within each call; SE01, GE01 and IEA01 always count what is
    /// written, and SE02, GE02 and IEA02 repeat their header's control number.
    /// </summary>
    public static partial class FileSplitter
    {
        private class ControlNumbers
        {
            public int Interchange, Group, TransactionSet;
        }

        /// <summary>
        /// One complete interchange for every batchSize transaction sets.
        /// </summary>
        public static IEnumerable<string> BuildAndBatchTransactionSets(List<TransactionSet> transactionSets, Interchange interchange, bool updateICN, bool updateFGCN, bool updateTSCN, int batchSize)
        {
            var numbers = new ControlNumbers();
            batchSize = Math.Max(batchSize, 1);
            for (int i = 0; i < transactionSets.Count; i += batchSize)
            {
                yield return BuildInterchange(interchange, transactionSets.Skip(i).Take(batchSize).Select(ts => (ts, ts.Segments)), numbers, updateICN, updateFGCN, updateTSCN);
            }
        }

        /// <summary>
        /// Each transaction set becomes its own interchange file, named after the source file and
        /// its place in it, in compliantDir when validation found no error in its segments and in
        /// nonCompliantDir otherwise.
        /// </summary>
        public static void ProcessAndValidateInterchangesToDirectories(List<Interchange> interchanges, string compliantDir, string nonCompliantDir, string sourceFileName, bool updateICN, bool updateFGCN, bool updateTSCN)
        {
            var numbers = new ControlNumbers();
            string name = Path.GetFileNameWithoutExtension(sourceFileName);
            int index = 0;
            foreach (var interchange in interchanges)
            {
                var invalidSegments = ValidateInterchange(interchange);
                foreach (var ts in interchange.FunctionalGroups.SelectMany(fg => fg.TransactionSets))
                {
                    string directory = ts.Segments.Any(invalidSegments.Contains) ? nonCompliantDir : compliantDir;
                    Directory.CreateDirectory(directory);
                    index++;
                    File.WriteAllText(Path.Combine(directory, $"{name}_{index}.edi"), BuildInterchange(interchange, new[] { (ts, ts.Segments) }, numbers, updateICN, updateFGCN, updateTSCN));
                }
            }
        }

        /// <summary>
        /// All compliant transaction sets into one file and the others into the other, one
        /// interchange for each source interchange. A file with no transaction set is not written.
        /// </summary>
        public static void ProcessAndValidateInterchangesToDirectoriesWithGrouping(List<Interchange> interchanges, string compliantFilePath, string nonCompliantFilePath, string sourceFileName, bool updateICN, bool updateFGCN, bool updateTSCN)
        {
            var numbers = new ControlNumbers();
            var compliant = new StringBuilder();
            var nonCompliant = new StringBuilder();
            foreach (var interchange in interchanges)
            {
                var invalidSegments = ValidateInterchange(interchange);
                var transactionSets = interchange.FunctionalGroups.SelectMany(fg => fg.TransactionSets).ToList();
                var good = transactionSets.Where(ts => !ts.Segments.Any(invalidSegments.Contains)).Select(ts => (ts, ts.Segments)).ToList();
                var bad = transactionSets.Where(ts => ts.Segments.Any(invalidSegments.Contains)).Select(ts => (ts, ts.Segments)).ToList();
                if (good.Count > 0)
                    compliant.Append(BuildInterchange(interchange, good, numbers, updateICN, updateFGCN, updateTSCN));
                if (bad.Count > 0)
                    nonCompliant.Append(BuildInterchange(interchange, bad, numbers, updateICN, updateFGCN, updateTSCN));
            }

            if (compliant.Length > 0)
                File.WriteAllText(compliantFilePath, compliant.ToString());
            if (nonCompliant.Length > 0)
                File.WriteAllText(nonCompliantFilePath, nonCompliant.ToString());
        }

        /// <summary>
        /// One interchange holding every transaction set of the source. A set whose GS08 or ST03
        /// starts with a key of loopByStandard is split into one set per instance of that key's
        /// loop (see SplitByLoop); the others are written unchanged.
        /// </summary>
        public static string SplitTransactionSetsByLoop(Interchange interchange, Dictionary<string, string> loopByStandard, bool updateICN, bool updateFGCN, bool updateTSCN)
        {
            var sets = new List<(TransactionSet, List<Segment>)>();
            foreach (var ts in interchange.FunctionalGroups.SelectMany(fg => fg.TransactionSets))
            {
                string key = loopByStandard.Keys.FirstOrDefault(k => (ts.FunctionalGroup.X12VersionString ?? "").StartsWith(k) || (ts.ImplementationReference ?? "").StartsWith(k));
                var parts = key == null ? new List<List<Segment>>() : SplitByLoop(ts.Segments, loopByStandard[key]);
                if (parts.Count == 0)
                    parts.Add(ts.Segments);
                sets.AddRange(parts.Select(part => (ts, part)));
            }
            return BuildInterchange(interchange, sets, new ControlNumbers(), updateICN, updateFGCN, updateTSCN);
        }

        /// <summary>
        /// One segment list per instance of the loop: the header (the segments before the first
        /// loop), the own segments of the instance's ancestor loops, the instance with its child
        /// loops, and the trailer. HL01/HL02 are renumbered from 1. Empty when the loop never occurs.
        /// </summary>
        private static List<List<Segment>> SplitByLoop(List<Segment> segments, string loopID)
        {
            var loops = FindLoops(segments);
            var result = new List<List<Segment>>();
            if (loops.Count == 0)
                return result;

            // 835's PLB and SE follow the last loop.
            int trailer = segments.FindIndex(loops[loops.Count - 1].Start, s => s.ID == "PLB" || s.ID == "SE");
            if (trailer < 0)
                trailer = segments.Count;

            for (int i = 0; i < loops.Count; i++)
            {
                if (loops[i].ID != loopID)
                    continue;

                var chain = new List<int>();
                for (int parent = loops[i].Parent; parent >= 0; parent = loops[parent].Parent)
                    chain.Insert(0, parent);

                int end = loops.FindIndex(i + 1, l => l.Depth <= loops[i].Depth);
                var part = segments.Take(loops[0].Start).ToList();
                foreach (int ancestor in chain)
                    part.AddRange(segments.Skip(loops[ancestor].Start).Take(Next(loops, ancestor, trailer) - loops[ancestor].Start));
                part.AddRange(segments.Skip(loops[i].Start).Take((end < 0 ? trailer : loops[end].Start) - loops[i].Start));
                part.AddRange(segments.Skip(trailer));
                result.Add(RenumberHL(part));
            }
            return result;
        }

        /// <summary>
        /// The 2000-level loop instances of a transaction set in order, as the parser gave them to
        /// its segments (SegmentStandard.ParentLoop); an HL loop's parent is the loop of its HL02.
        /// </summary>
        private static List<(int Start, string ID, int Depth, int Parent)> FindLoops(List<Segment> segments)
        {
            var loops = new List<(int Start, string ID, int Depth, int Parent)>();
            var byHL01 = new Dictionary<string, int>();
            Loop current = null;
            for (int i = 0; i < segments.Count; i++)
            {
                var loop = segments[i].Standard?.ParentLoop;
                if (loop == null || loop == current)
                    continue;
                current = loop;
                int parent = segments[i].ID == "HL" && byHL01.TryGetValue(segments[i][2], out int p) ? p : -1;
                if (segments[i].ID == "HL")
                    byHL01[segments[i][1]] = loops.Count;
                loops.Add((i, loop.ID, parent < 0 ? 0 : loops[parent].Depth + 1, parent));
            }
            return loops;
        }

        private static int Next(List<(int Start, string ID, int Depth, int Parent)> loops, int index, int trailer)
        {
            return index + 1 < loops.Count ? loops[index + 1].Start : trailer;
        }

        private static List<Segment> RenumberHL(List<Segment> segments)
        {
            var numbers = new Dictionary<string, string>();
            return segments.Select(s =>
            {
                if (s.ID != "HL")
                    return s;
                numbers[s[1]] = (numbers.Count + 1).ToString();
                var elements = Replace(s.Elements, 1, numbers[s[1]]);
                if (s[2].Length > 0)
                    elements[2] = numbers.TryGetValue(s[2], out string parent) ? parent : string.Empty;
                return new Segment { Elements = elements, LineNumber = s.LineNumber, Offset = s.Offset, Standard = s.Standard };
            }).ToList();
        }

        /// <summary>
        /// The segments that validation found an error in.
        /// </summary>
        private static HashSet<Segment> ValidateInterchange(Interchange interchange)
        {
            var validator = Validator.GetValidator(interchange);
            validator.ValidateInterchange();
            return new HashSet<Segment>(validator.Errors.OfType<EdiSegmentError>().Where(e => e.Segment != null).Select(e => e.Segment));
        }

        /// <summary>
        /// Writes one interchange around the given transaction sets (each with the segments to
        /// write, ST first): the source's ISA, a GS/GE pair for each run of sets from one group,
        /// and IEA.
        /// </summary>
        private static string BuildInterchange(Interchange interchange, IEnumerable<(TransactionSet Set, List<Segment> Segments)> sets, ControlNumbers numbers, bool updateICN, bool updateFGCN, bool updateTSCN)
        {
            var text = new StringBuilder();
            string icn = updateICN ? (++numbers.Interchange).ToString("D9") : interchange.ISA.InterchangeControlNumber;
            AppendSegment(text, interchange, Replace(interchange.ISA.Segment.Elements, 13, icn));

            FunctionalGroup group = null;
            string gcn = null;
            int groupCount = 0, setCount = 0;
            foreach (var (set, segments) in sets)
            {
                if (set.FunctionalGroup != group)
                {
                    if (group != null)
                        AppendSegment(text, interchange, new List<string> { "GE", setCount.ToString(), gcn });
                    group = set.FunctionalGroup;
                    gcn = updateFGCN ? (++numbers.Group).ToString() : group.GS.GroupControlNumber;
                    AppendSegment(text, interchange, Replace(group.GS.Segment.Elements, 6, gcn));
                    groupCount++;
                    setCount = 0;
                }

                setCount++;
                string tscn = updateTSCN ? (++numbers.TransactionSet).ToString("D4") : set.ControlNumber;
                var body = segments[segments.Count - 1].ID == "SE" ? segments.Take(segments.Count - 1).ToList() : segments;
                AppendSegment(text, interchange, Replace(body[0].Elements, 2, tscn));
                foreach (var segment in body.Skip(1))
                    AppendSegment(text, interchange, segment.Elements);
                AppendSegment(text, interchange, new List<string> { "SE", (body.Count + 1).ToString(), tscn });
            }

            if (group != null)
                AppendSegment(text, interchange, new List<string> { "GE", setCount.ToString(), gcn });
            AppendSegment(text, interchange, new List<string> { "IEA", groupCount.ToString(), icn });
            return text.ToString();
        }

        private static List<string> Replace(List<string> elements, int index, string value)
        {
            var copy = new List<string>(elements);
            while (copy.Count <= index)
                copy.Add(string.Empty);
            copy[index] = value;
            return copy;
        }

        private static void AppendSegment(StringBuilder text, Interchange interchange, List<string> elements)
        {
            text.Append(string.Join(interchange.ElementSeparator.ToString(), elements)).Append(interchange.SegmentTerminator).Append(Environment.NewLine);
        }
    }
}
