// Stand-in for the X12 parser library (AuroraParser namespace): validates an interchange's envelopes, formats, version and the element rules of common segments.
using HIPAAsuite.AuroraParser.CodeSets;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace AuroraParser
{
    /// <summary>
    /// Checks one interchange and collects its errors in Errors. Element errors carry X12 IK4 codes, segment errors IK3
    /// codes, transaction set envelope errors IK5 codes, group errors AK9 codes and interchange errors TA1 note codes.
    /// </summary>
    public class Validator
    {
        /// <summary>
        /// Element rules, one line per segment: "usage type min max [=code,code]" per element, usage M (required) or O;
        /// type AN, ID, N, R, DT, TM, or a composite's name (usage and name only).
        /// </summary>
        private static readonly Dictionary<string, string> SegmentRules = new Dictionary<string, string>
        {
            { "BHT", "M ID 4 4|M ID 2 2|O AN 1 50|O DT 8 8|O TM 4 8|O ID 2 2" },
            { "NM1", "M ID 2 3|M ID 1 1 =1,2|O AN 1 60|O AN 1 35|O AN 1 25|O AN 1 10|O AN 1 10|O ID 1 2|O AN 2 80|O ID 2 2|O ID 2 3|O AN 1 60" },
            { "N3", "M AN 1 55|O AN 1 55" },
            { "N4", "O AN 2 30|O ID 2 2|O ID 3 15|O ID 2 3|O ID 1 2|O AN 1 30|O ID 1 3" },
            { "REF", "M ID 2 3|O AN 1 50|O AN 1 80|O C040" },
            { "DTP", "M ID 3 3|M ID 2 3|M AN 1 35" },
            { "HL", "M AN 1 12|O AN 1 12|M ID 1 2|O ID 1 1 =0,1" },
            { "PER", "M ID 2 2|O AN 1 60|O ID 2 2|O AN 1 256|O ID 2 2|O AN 1 256|O ID 2 2|O AN 1 256|O AN 1 20" },
            { "SBR", "M ID 1 1|O ID 2 2|O AN 1 50|O AN 1 60|O ID 1 3|O ID 1 1|O ID 1 1|O ID 2 2|O ID 1 2" },
            { "DMG", "O ID 2 3|O AN 1 35|O ID 1 1|O ID 1 1|O C056|O ID 1 2|O ID 2 3|O ID 2 3|O R 1 15|O ID 1 2|O AN 1 50" },
            { "CLM", "M AN 1 38|O R 1 18|O ID 1 2|O ID 1 2|O C023|O ID 1 1|O ID 1 1|O ID 1 1|O ID 1 1|O ID 1 1|O C024|O ID 2 3" },
            { "HI", "M C022" + string.Concat(Enumerable.Repeat("|O C022", 11)) },
            { "SV1", "M C003|M R 1 18|O ID 2 2|O R 1 15|O AN 1 2|O ID 1 2|O C004|O ID 1 1|O ID 1 1" },
            { "SV2", "O AN 1 48|O C003|O R 1 18|O ID 2 2|O R 1 15|O R 1 10|O R 1 18|O ID 1 1|O ID 1 1|O ID 1 2" },
            { "LIN", "O AN 1 20|M ID 2 2|M AN 1 48|O ID 2 2|O AN 1 48|O ID 2 2|O AN 1 48" },
            { "LX", "M N 1 6" },
            { "INS", "M ID 1 1 =Y,N|M ID 2 2|O ID 3 3|O ID 2 3|O ID 1 1|O C052|O ID 1 2|O ID 2 2|O ID 1 1|O ID 1 1|O ID 2 3|O AN 1 35|O ID 1 1|O N 1 9|O ID 1 1|O ID 1 2|O N 1 9" },
            { "CLP", "M AN 1 38|M ID 1 2|M R 1 18|M R 1 18|O R 1 18|O ID 1 2|O AN 1 50|O AN 1 2|O ID 1 1|O ID 1 2|O AN 1 30|O R 1 9|O R 1 15|O ID 1 1" },
            { "SVC", "M C003|M R 1 18|O R 1 18|O AN 1 48|O R 1 15|O C003|O R 1 15" },
            { "TRN", "M ID 1 2|M AN 1 50|O AN 10 10|O AN 1 50" },
            { "BPR", "M ID 1 2|M R 1 18|M ID 1 1 =C,D|M ID 3 3|O ID 1 10|O ID 2 2|O AN 3 12|O ID 2 3|O AN 1 35|O AN 10 10|O AN 9 9|O ID 2 2|O AN 3 12|O ID 2 3|O AN 1 35|O DT 8 8" },
            { "ENT", "O N 1 6|O ID 2 3|O ID 1 2|O AN 2 80|O ID 2 3|O ID 1 2|O AN 2 80|O ID 2 3|O AN 1 50" },
        };

        private static readonly Dictionary<string, string> CompositeRules = new Dictionary<string, string>
        {
            { "C003", "M ID 2 2|M AN 1 48|O AN 2 2|O AN 2 2|O AN 2 2|O AN 2 2|O AN 1 80|O AN 1 48" },
            { "C004", "M N 1 2|O N 1 2|O N 1 2|O N 1 2" },
            { "C022", "M ID 1 3|M AN 1 30|O ID 2 3|O AN 1 35|O R 1 15|O R 1 15|O AN 1 2|O AN 1 80|O ID 1 1" },
            { "C023", "M AN 1 2|O ID 1 2|O ID 1 1" },
            { "C024", "M ID 2 3|O ID 2 3|O ID 2 3|O ID 2 2|O AN 1 3" },
            { "C040", "M ID 2 3|M AN 1 50|O ID 2 3|O AN 1 50|O ID 2 3|O AN 1 50" },
            { "C052", "M ID 1 1|O ID 1 1|O ID 1 1" },
            { "C056", "O ID 1 1|O ID 1 3|O AN 1 30" },
        };

        /// <summary>ISA01-16 with the TA1 note code of each.</summary>
        private static readonly string[] IsaRules =
        {
            "M ID 2 2 =00,03 010", "M AN 10 10 011", "M ID 2 2 =00,01 012", "M AN 10 10 013",
            "M ID 2 2 =01,14,20,27,28,29,30,33,ZZ 005", "M AN 15 15 006", "M ID 2 2 =01,14,20,27,28,29,30,33,ZZ 007", "M AN 15 15 008",
            "M DT 6 6 014", "M TM 4 4 015", "M AN 1 1 016", "M N 5 5 017", "M N 9 9 018", "M ID 1 1 =0,1 019", "M ID 1 1 =I,P,T 020", "M AN 1 1 027"
        };

        /// <summary>GS01-08; a GS06 error is AK9 6, any other TA1 024 (invalid interchange content).</summary>
        private static readonly string[] GsRules = { "M ID 2 2", "M AN 2 15", "M AN 2 15", "M DT 8 8", "M TM 4 8", "M N 1 9", "M ID 1 2 =T,X", "M AN 1 12" };

        /// <summary>Qualifiers whose code is checked against a code set: C022 (HI) and C003 (SV1, SV2, SVC) components, LIN pairs.</summary>
        private static readonly Dictionary<string, CsvFileEnum> QualifierCodeSets = new Dictionary<string, CsvFileEnum>
        {
            { "ABK", CsvFileEnum.ICD10CM }, { "ABF", CsvFileEnum.ICD10CM }, { "ABJ", CsvFileEnum.ICD10CM }, { "APR", CsvFileEnum.ICD10CM }, { "ABN", CsvFileEnum.ICD10CM },
            { "BK", CsvFileEnum.ICD9CM }, { "BF", CsvFileEnum.ICD9CM }, { "BJ", CsvFileEnum.ICD9CM }, { "PR", CsvFileEnum.ICD9CM }, { "BN", CsvFileEnum.ICD9CM },
            { "BBR", CsvFileEnum.ICD10PCS }, { "BBQ", CsvFileEnum.ICD10PCS },
            { "BR", CsvFileEnum.ICD9PCS }, { "BQ", CsvFileEnum.ICD9PCS },
            { "HC", CsvFileEnum.CPT_HCPCS },
            { "N4", CsvFileEnum.NDC },
        };

        /// <summary>Segments whose element after the given one holds a date in the format it names (D8, RD8).</summary>
        private static readonly Dictionary<string, int> DateFormatElements = new Dictionary<string, int> { { "DTP", 2 }, { "DMG", 1 } };

        private static readonly Dictionary<string, string> IK4Texts = new Dictionary<string, string>
        {
            { "1", "required element missing" }, { "4", "too short" }, { "5", "too long" }, { "6", "invalid character" },
            { "7", "invalid code value" }, { "8", "invalid date" }, { "9", "invalid time" }
        };

        private static readonly Dictionary<string, Rule[]> ParsedRules = new Dictionary<string, Rule[]>();

        private readonly Interchange _interchange;

        public List<EdiError> Errors { get; } = new List<EdiError>();

        public char ES => _interchange.ElementSeparator;

        private Validator(Interchange interchange)
        {
            _interchange = interchange;
        }

        public static Validator GetValidator(Interchange interchange) => new Validator(interchange);

        public void ValidateInterchange()
        {
            Errors.Clear();
            Segment isa = _interchange.ISA.Segment;
            CheckEnvelope(isa, IsaRules, null);
            foreach (FunctionalGroup group in _interchange.FunctionalGroups)
                ValidateGroup(group);

            Segment iea = _interchange.IEA;
            if (iea == null)
                Errors.Add(new EdiSegmentError(isa, "TA1", "023", "Improper end of file: IEA is missing"));
            else
            {
                if (iea[1] != _interchange.FunctionalGroups.Count.ToString())
                    Errors.Add(new EdiFieldError(iea, 1, "TA1", "021", $"IEA01 is '{iea[1]}' but the interchange holds {_interchange.FunctionalGroups.Count} functional groups"));
                if (iea[2] != isa[13])
                    Errors.Add(new EdiFieldError(iea, 2, "TA1", "001", $"IEA02 '{iea[2]}' does not match ISA13 '{isa[13]}'"));
            }
        }

        private void ValidateGroup(FunctionalGroup group)
        {
            Segment gs = group.GS.Segment;
            CheckEnvelope(gs, GsRules, group);
            if (gs[8].Length > 0 && !APFFactory.SupportedVersions.Any(v => gs[8].StartsWith(v)))
                Errors.Add(new EdiFieldError(gs, 8, "AK9", "2", $"GS08: version '{gs[8]}' is not supported", group));

            foreach (TransactionSet set in group.TransactionSets)
                ValidateTransactionSet(set);

            Segment ge = group.GE;
            if (ge == null)
                Errors.Add(new EdiSegmentError(gs, "AK9", "3", "Functional group trailer GE is missing", group));
            else
            {
                if (ge[1] != group.TransactionSets.Count.ToString())
                    Errors.Add(new EdiFieldError(ge, 1, "AK9", "5", $"GE01 is '{ge[1]}' but the group holds {group.TransactionSets.Count} transaction sets", group));
                if (ge[2] != gs[6])
                    Errors.Add(new EdiFieldError(ge, 2, "AK9", "4", $"GE02 '{ge[2]}' does not match GS06 '{gs[6]}'", group));
            }
        }

        private void ValidateTransactionSet(TransactionSet set)
        {
            Segment st = set.ST;
            if (st[1].Length == 0)
                Errors.Add(new EdiFieldError(st, 1, "IK5", "6", "ST01: transaction set identifier is missing", null, set));
            if (st[2].Length < 4 || st[2].Length > 9)
                Errors.Add(new EdiFieldError(st, 2, "IK5", "7", $"ST02: invalid transaction set control number '{st[2]}'", null, set));

            foreach (Segment segment in set.Segments)
            {
                if (segment == st || segment == set.SE)
                    continue;
                if (!Regex.IsMatch(segment.ID, "^[A-Z0-9]{2,3}$"))
                    Errors.Add(new EdiSegmentError(segment, "IK3", "1", $"Unrecognized segment ID '{segment.ID}'", null, set));
                else if (SegmentRules.ContainsKey(segment.ID))
                    CheckElements(segment, set);
            }

            Segment se = set.SE;
            if (se == null)
                Errors.Add(new EdiSegmentError(st, "IK5", "2", "Transaction set trailer SE is missing", null, set));
            else
            {
                if (se[1] != set.Segments.Count.ToString())
                    Errors.Add(new EdiFieldError(se, 1, "IK5", "4", $"SE01 is '{se[1]}' but the transaction set has {set.Segments.Count} segments", null, set));
                if (se[2] != st[2])
                    Errors.Add(new EdiFieldError(se, 2, "IK5", "3", $"SE02 '{se[2]}' does not match ST02 '{st[2]}'", null, set));
            }
        }

        /// <summary>
        /// Checks an ISA (each element has its TA1 note code) or a GS (GS06 gives AK9 6, any other element TA1 024).
        /// </summary>
        private void CheckEnvelope(Segment segment, string[] rules, FunctionalGroup group)
        {
            for (int i = 1; i <= rules.Length; i++)
            {
                string ik4 = Check(segment[i], Rule.Parse(rules[i - 1]));
                if (ik4 == null)
                    continue;
                bool groupError = segment.ID == "GS" && i == 6;
                string code = segment.ID == "ISA" ? rules[i - 1].Substring(rules[i - 1].LastIndexOf(' ') + 1) : groupError ? "6" : "024";
                Errors.Add(new EdiFieldError(segment, i, groupError ? "AK9" : "TA1", code, $"{segment.ID}{i:00}: {IK4Texts[ik4]} '{segment[i]}'", group));
            }
        }

        private void CheckElements(Segment segment, TransactionSet set)
        {
            Rule[] rules = RulesOf(segment.ID, SegmentRules);
            for (int i = 1; i <= rules.Length; i++)
            {
                string value = segment[i];
                Rule rule = rules[i - 1];
                if (rule.Composite == null)
                {
                    AddElementError(segment, i, 0, Check(value, rule), value, set);
                    continue;
                }
                if (value.Length == 0)
                {
                    if (rule.Required)
                        AddElementError(segment, i, 0, "1", value, set);
                    continue;
                }
                string[] components = value.Split(_interchange.CompositeSeparator);
                Rule[] componentRules = RulesOf(rule.Composite, CompositeRules);
                for (int j = 1; j <= componentRules.Length; j++)
                    AddElementError(segment, i, j, Check(j <= components.Length ? components[j - 1] : string.Empty, componentRules[j - 1]), j <= components.Length ? components[j - 1] : string.Empty, set);
                // A C022 or C003 qualifier can name a code set for the code beside it.
                if ((rule.Composite == "C022" || rule.Composite == "C003") && components.Length > 1)
                    CheckCode(segment, i, 2, components[0], components[1], set);
            }
            if (segment.ID == "LIN")
            {
                for (int i = 2; i + 1 < segment.Elements.Count; i += 2)
                    CheckCode(segment, i + 1, 0, segment[i], segment[i + 1], set);
            }
            if (DateFormatElements.TryGetValue(segment.ID, out int formatIndex) && !IsDateInFormat(segment[formatIndex], segment[formatIndex + 1]))
                AddElementError(segment, formatIndex + 1, 0, "8", segment[formatIndex + 1], set);
        }

        private void CheckCode(Segment segment, int fieldIndex, int subFieldIndex, string qualifier, string code, TransactionSet set)
        {
            if (code.Length > 0 && QualifierCodeSets.TryGetValue(qualifier, out CsvFileEnum codeSet)
                && CsvLoader.Instance.IsLoaded(codeSet.ToString()) && !CsvLoader.Instance.Contains(codeSet.ToString(), code))
                AddElementError(segment, fieldIndex, subFieldIndex, "7", code, set, $" (not in {codeSet})");
        }

        private void AddElementError(Segment segment, int fieldIndex, int subFieldIndex, string code, string value, TransactionSet set, string detail = "")
        {
            if (code == null)
                return;
            string position = $"{segment.ID}{fieldIndex:00}" + (subFieldIndex > 0 ? $"-{subFieldIndex}" : string.Empty);
            string message = $"{position}: {IK4Texts[code]}" + (value.Length > 0 ? $" '{value}'" : string.Empty) + detail;
            Errors.Add(subFieldIndex > 0
                ? new EdiSubFieldError(segment, fieldIndex, subFieldIndex, _interchange.CompositeSeparator, "IK4", code, message, null, set)
                : new EdiFieldError(segment, fieldIndex, "IK4", code, message, null, set));
        }

        /// <summary>
        /// The IK4 code of the value's first failure of the rule, or null when it passes.
        /// </summary>
        private static string Check(string value, Rule rule)
        {
            if (value.Length == 0)
                return rule.Required ? "1" : null;
            if (value.Any(char.IsControl))
                return "6";
            int length = value.Length;
            switch (rule.Type)
            {
                case "N":
                    if (!Regex.IsMatch(value, @"^-?\d+$"))
                        return "6";
                    length = value.TrimStart('-').Length;
                    break;
                case "R":
                    if (!Regex.IsMatch(value, @"^-?(\d+\.?\d*|\.\d+)$"))
                        return "6";
                    length = value.Count(char.IsDigit);
                    break;
                case "DT":
                case "TM":
                    if (!value.All(char.IsDigit))
                        return rule.Type == "DT" ? "8" : "9";
                    break;
            }
            if (length < rule.Min)
                return "4";
            if (length > rule.Max)
                return "5";
            if (rule.Type == "DT" && !IsDate(value))
                return "8";
            if (rule.Type == "TM" && !IsTime(value))
                return "9";
            if (rule.Codes != null && !rule.Codes.Contains(value))
                return "7";
            return null;
        }

        private static bool IsDate(string value) =>
            DateTime.TryParseExact(value, value.Length == 6 ? "yyMMdd" : "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _);

        /// <summary>HHMM, HHMMSS or HHMMSS with decimal seconds.</summary>
        private static bool IsTime(string value) =>
            (value.Length == 4 || value.Length >= 6) && int.Parse(value.Substring(0, 2)) < 24 && int.Parse(value.Substring(2, 2)) < 60
            && (value.Length < 6 || int.Parse(value.Substring(4, 2)) < 60);

        /// <summary>D8 (CCYYMMDD) and RD8 (CCYYMMDD-CCYYMMDD) dates; any other format passes.</summary>
        private static bool IsDateInFormat(string format, string value)
        {
            if (value.Length == 0)
                return true;
            if (format == "D8")
                return value.Length == 8 && value.All(char.IsDigit) && IsDate(value);
            if (format == "RD8")
            {
                string[] dates = value.Split('-');
                return dates.Length == 2 && dates.All(d => IsDateInFormat("D8", d)) && string.CompareOrdinal(dates[0], dates[1]) <= 0;
            }
            return true;
        }

        private static Rule[] RulesOf(string name, Dictionary<string, string> table)
        {
            lock (ParsedRules)
            {
                if (!ParsedRules.TryGetValue(name, out Rule[] rules))
                    ParsedRules[name] = rules = table[name].Split('|').Select(Rule.Parse).ToArray();
                return rules;
            }
        }

        /// <summary>
        /// One element's rule, read from "usage type min max [=code,code]" or "usage composite".
        /// </summary>
        private class Rule
        {
            public bool Required;
            public string Type;
            public int Min;
            public int Max;
            public string[] Codes;
            public string Composite;

            public static Rule Parse(string text)
            {
                string[] parts = text.Split(' ');
                var rule = new Rule { Required = parts[0] == "M", Type = parts[1] };
                if (CompositeRules.ContainsKey(parts[1]))
                    rule.Composite = parts[1];
                else
                {
                    rule.Min = int.Parse(parts[2]);
                    rule.Max = int.Parse(parts[3]);
                    rule.Codes = parts.Skip(4).FirstOrDefault(p => p.StartsWith("="))?.Substring(1).Split(',');
                }
                return rule;
            }
        }
    }
}
