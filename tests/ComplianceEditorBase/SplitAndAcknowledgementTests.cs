/*
 * Writes small 837P interchanges as X12 text into a fresh temp folder, points the editor's
 * settings at subfolders of it, runs PreProcessorsHelper's split, batch and loop-split passes on
 * the file, and then checks the segments of the files they write, including the TA1 and 999
 * acknowledgements. Outputs land in a subfolder named after the input file without its extension,
 * since DontGenerateSubdir is false. The last tests call the file action and acknowledgement
 * writers directly.
 */
using ComplianceEditorBase;
using HIPAABase;
using HIPAAsuite.AuroraParser;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    [Collection("Registry")]
    public class SplitAndAcknowledgementTests
    {
        /// <summary>
        /// Callers pass nine digits, the width ISA13 has in X12. Sender and receiver are padded to
        /// 15 characters, and each segment ends in ~ and a newline.
        /// </summary>
        private static string Isa(string icn) => $"ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *240105*1230*^*00501*{icn}*0*P*:~\n";

        // An 837P set of 9 segments (plus extra) with one subscriber, and seCount as its SE01.
        private static string Claim(string cn, string extra = "", int seCount = 9) =>
            $"ST*837*{cn}*005010X222A1~\nBHT*0019*00*1*20240105*1230*CH~\n{extra}HL*1**20*1~\nNM1*85*2*BILLING*****XX*1234567893~\n" +
            $"HL*2*1*22*0~\nSBR*P*18*******CI~\nNM1*IL*1*DOE*JOHN****MI*M1~\nCLM*C{cn}*100***11:B:1*Y*A*Y*Y~\nSE*{seCount}*{cn}~\n";

        /// <summary>
        /// GE01 is the setCount passed in, not a count of the sets. ge02 or iea02 replace the
        /// trailer control numbers, so a test can make the trailers disagree with GS06 or ISA13.
        /// IEA01 is always 1.
        /// </summary>
        private static string Interchange(string icn, string gcn, string sets, int setCount, string ge02 = null, string iea02 = null) =>
            Isa(icn) + $"GS*HC*SENDER*RECEIVER*20240105*1230*{gcn}*X*005010X222A1~\n" + sets + $"GE*{setCount}*{ge02 ?? gcn}~\nIEA*1*{iea02 ?? icn}~\n";

        private static string NewDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "ceb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Points every output folder into dir and fixes the flags the assertions depend on, all in
        /// the one HIPAAComplianceEditor key. Tests that set BatchSize, NOCLRFInACK or UpdateTSCN
        /// after this expect the returned settings to see those later writes.
        /// </summary>
        private static ApplicationRegSettings Settings(string dir)
        {
            var reg = RegistryBase.GetInstance("HIPAAComplianceEditor");
            reg["CompliantPath"] = Path.Combine(dir, "ok");
            reg["NonCompliantPath"] = Path.Combine(dir, "bad");
            reg["OutputDirectoryForBatching"] = Path.Combine(dir, "batch");
            reg["Dir999Path"] = Path.Combine(dir, "999");
            reg["DirTA1Path"] = Path.Combine(dir, "ta1");
            reg["DefaultTA1RejectionCode"] = "022";
            reg["PartialAcceptanceCode999"] = "P";
            foreach (var flag in new[] { "UpdateICN", "UpdateFGCN", "UpdateTSCN", "DontGenerateSubdir", "NOCLRFInACK" })
                reg[flag] = false;
            reg["GroupTSResult"] = true;
            reg["GenerateACK"] = true;
            reg["AllowPartialAcceptance"] = true;
            return ApplicationRegSettings.Instance;
        }

        [Fact]
        public void SplitAndSortWritesCompliantAndNonCompliantSetsAndAcknowledgements()
        {
            var dir = NewDir();
            var settings = Settings(dir);
            var file = Path.Combine(dir, "claims.x12");
            // The second set has an invalid date and a wrong SE01.
            File.WriteAllText(file, Interchange("000000005", "5", Claim("0001") + Claim("0002", "DTP*472*D8*20241399~\n"), 2));

            PreProcessorsHelper.SplitAndSort(file, settings, false);

            // Paths run folder, input name, file: ok/claims holds the compliant sets and
            // bad/claims the rest.
            var good = File.ReadAllText(Path.Combine(dir, "ok", "claims", "CompliantTransactionSets.edi"));
            var bad = File.ReadAllText(Path.Combine(dir, "bad", "claims", "Non-CompliantTransactionSets.edi"));
            Assert.Contains("ST*837*0001*005010X222A1~", good);
            Assert.DoesNotContain("ST*837*0002", good);
            // The rejected set had SE*9 for what are ten segments once the DTP is added, and its
            // written copy is expected to carry the counted 10. GE01 becomes 1, as only one set
            // went to this file.
            Assert.Contains("SE*10*0002~", bad);
            Assert.Contains("GE*1*5~", bad);
            Assert.Contains("IEA*1*000000005~", bad);
            // The interchange itself is sound, so the TA1 accepts it with note code 000 and
            // repeats ISA13, ISA09 and ISA10.
            Assert.Contains("TA1*000000005*240105*1230*A*000~", File.ReadAllText(Path.Combine(dir, "ta1", "claims", "TA1", "000000005.TA1")));
            // The 999 is named by ISA13 and GS06 joined with an underscore.
            var ack = File.ReadAllText(Path.Combine(dir, "999", "claims", "999", "000000005_5.999"));
            Assert.Contains("AK2*837*0002*005010X222A1~", ack);
            // DTP is segment 3 of the set (ST, BHT, DTP). The 8 in IK3 and in IK4 are the X12
            // codes for a segment with element errors and for an invalid date, and IK404 copies
            // the bad value of element 3.
            Assert.Contains("IK3*DTP*3**8~", ack);
            Assert.Contains("IK4*3**8*20241399~", ack);
            // IK5 rejects the set with codes 4 (segment count mismatch) and 5 (segments in error).
            // AK9 reports partial acceptance, with 2 sets included, 2 received and 1 accepted.
            Assert.Contains("IK5*R*4*5~", ack);
            Assert.Contains("AK9*P*2*2*1~", ack);
            // The 999's own set is numbered 0001 and counts 10 segments.
            Assert.Contains("SE*10*0001~", ack);
        }

        [Fact]
        public void EnvelopeCountAndControlNumberErrorsReachTheAcknowledgements()
        {
            var dir = NewDir();
            var settings = Settings(dir);
            RegistryBase.GetInstance("HIPAAComplianceEditor")["NOCLRFInACK"] = true;
            var file = Path.Combine(dir, "env.x12");
            // One set whose SE01 says 8 for its 9 segments, under a GE that claims 3 sets with
            // control number 8 against GS06 7, and an IEA whose 000000009 differs from ISA13
            // 000000007.
            File.WriteAllText(file, Interchange("000000007", "7", Claim("0001", seCount: 8), 3, "8", "000000009"));

            PreProcessorsHelper.SplitAndSort(file, settings, false);

            var ack = File.ReadAllText(Path.Combine(dir, "999", "env", "999", "000000007_7.999"));
            // With NOCLRFInACK the segments are joined with no line breaks, so each expected
            // segment follows a bare ~.
            Assert.DoesNotContain("\n", ack);
            // AK9 rejects the group: 3 included, 1 received, 0 accepted, with AK905 codes 5 (set
            // count mismatch) and 4 (GS and GE control numbers differ).
            Assert.Contains("~IK5*R*4~AK9*R*3*1*0*5*4~", ack);
            // TA1 note code 001 means that the ISA and IEA control numbers differ.
            Assert.Contains("~TA1*000000007*240105*1230*R*001~", File.ReadAllText(Path.Combine(dir, "ta1", "env", "TA1", "000000007.TA1")));
        }

        [Fact]
        public void AFileWithoutAReadableIsaGetsARejectingTA1FromItsRawHeader()
        {
            var dir = NewDir();
            var settings = Settings(dir);
            var file = Path.Combine(dir, "broken.txt");
            // The ISA follows a non-X12 line and has empty authorization fields instead of
            // fixed-width ones. The TA1 is still expected, built from the raw fields.
            File.WriteAllText(file, "not X12\nISA*00**00**ZZ*SHORT*ZZ*RCV*240105*1230*^*00501*000000777*0*T*:~\nGS*HC\n");

            PreProcessorsHelper.SplitAndSort(file, settings, false);

            var ta1 = File.ReadAllText(Path.Combine(dir, "ta1", "broken", "TA1", "000000777.TA1"));
            // The TA1 envelope swaps the two parties and pads each to 15 characters: RCV gets 12
            // spaces and SHORT gets 10.
            Assert.Contains("*ZZ*RCV            *ZZ*SHORT          *", ta1);
            Assert.Contains("TA1*000000777*240105*1230*R*001~", ta1);
            // No functional group is read, so no 999 folder is created at all.
            Assert.False(Directory.Exists(Path.Combine(dir, "999")));
        }

        [Fact]
        public void BatchNumbersRunOnAcrossInterchanges()
        {
            var dir = NewDir();
            var settings = Settings(dir);
            RegistryBase.GetInstance("HIPAAComplianceEditor")["BatchSize"] = 2;
            RegistryBase.GetInstance("HIPAAComplianceEditor")["UpdateTSCN"] = true;
            var file = Path.Combine(dir, "big.x12");
            // Four sets, three in interchange 1 and one in interchange 2. Batches of two give file
            // 1 (0011, 0012), file 2 (0013) and file 3 (0021).
            File.WriteAllText(file, Interchange("000000001", "1", Claim("0011") + Claim("0012") + Claim("0013"), 3) + Interchange("000000002", "2", Claim("0021"), 1));

            PreProcessorsHelper.BatchTransactionSets(file, settings, false);

            var names = Directory.GetFiles(Path.Combine(dir, "batch", "big")).Select(Path.GetFileName).OrderBy(n => n);
            // The batch number keeps counting into the second interchange instead of restarting at
            // 1, while each name carries the ICN of the interchange its sets came from.
            Assert.Equal(new[] { "big-000000001-1.edi", "big-000000001-2.edi", "big-000000002-3.edi" }, names);
            var second = File.ReadAllText(Path.Combine(dir, "batch", "big", "big-000000001-2.edi"));
            Assert.Contains("CLM*C0013*", second);
            // UpdateTSCN renumbers the third set read, 0013, to 0003. Each batch file gets its own
            // GE and IEA, which close its lone set.
            Assert.Contains("ST*837*0003*005010X222A1~", second);
            // Stripping \r lets the check hold whether the writer ends lines with CRLF or LF.
            Assert.Contains("SE*9*0003~\nGE*1*1~\nIEA*1*000000001~", second.Replace("\r", ""));
        }

        [Fact]
        public void SplitLoopLevelWritesOneSetPerSubscriberWithDefaultMappings()
        {
            var dir = NewDir();
            var settings = Settings(dir);
            // LoopSplitterSettings' defaults as it saves them.
            RegistryBase.GetInstance("HIPAAComplianceEditor")["StandardLoopMappings"] =
                "{\"005010X212\":{\"Anchor\":\"2000C\",\"Loops\":\"2000C, 2000D\"},\"005010X220\":{\"Anchor\":\"\",\"Loops\":\"2000\"}," +
                "\"005010X221\":{\"Anchor\":\"\",\"Loops\":\"2000\"},\"005010X222\":{\"Anchor\":\"\",\"Loops\":\"2000B, 2000C\"}," +
                "\"005010X279\":{\"Anchor\":\"\",\"Loops\":\"2000C, 2000D\"}}";
            var file = Path.Combine(dir, "subs.x12");
            // Billing provider HL 1; subscriber ONE at HL 2 with a claim; subscriber TWO at HL 3,
            // whose patient KID at HL 4 has the claim. SE01 13 matches its segments.
            var set = "ST*837*0001*005010X222A1~\nBHT*0019*00*1*20240105*1230*CH~\nHL*1**20*1~\nNM1*85*2*BILLING*****XX*1234567893~\n" +
                "HL*2*1*22*0~\nNM1*IL*1*ONE~\nCLM*C1*100***11:B:1*Y*A*Y*Y~\nHL*3*1*22*1~\nNM1*IL*1*TWO~\nHL*4*3*23*0~\nNM1*QC*1*KID~\nCLM*C2*50***11:B:1*Y*A*Y*Y~\nSE*13*0001~\n";
            File.WriteAllText(file, Interchange("000000003", "3", set, 1));

            PreProcessorsHelper.SplitLoopLevel(file, settings, false);

            // Single requires exactly one output file, which holds both new sets in one group.
            var text = File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "batch", "subs")).Single()).Replace("\r", "");
            // With loops 2000B and 2000C for X222, each subscriber becomes its own set, with the
            // header and billing loop repeated. ONE's set counts 8 segments and TWO's counts 10,
            // with HL IDs renumbered from 1 (3 to 2, 4 to 3, parent 3 to 2). Both keep ST02 0001,
            // and GE01 counts 2 sets.
            Assert.Contains("HL*2*1*22*0~\nNM1*IL*1*ONE~\nCLM*C1*100***11:B:1*Y*A*Y*Y~\nSE*8*0001~\nST*837*0001*005010X222A1~\nBHT*0019*00*1*20240105*1230*CH~\n" +
                "HL*1**20*1~\nNM1*85*2*BILLING*****XX*1234567893~\nHL*2*1*22*1~\nNM1*IL*1*TWO~\nHL*3*2*23*0~\nNM1*QC*1*KID~\nCLM*C2*50***11:B:1*Y*A*Y*Y~\nSE*10*0001~\nGE*2*3~", text);
        }

        [Fact]
        public void ExecuteActionOnFileCopiesMovesAndDeletes()
        {
            var dir = NewDir();
            var target = Directory.CreateDirectory(Path.Combine(dir, "target")).FullName;
            var file = Path.Combine(dir, "a.x12");
            File.WriteAllText(file, "x");

            PreProcessorsHelper.ExecuteActionOnFile("copy", file, target);
            Assert.True(File.Exists(file) && File.Exists(Path.Combine(target, "a.x12")));
            // The copy is removed, so the move starts with no file of that name in the target.
            File.Delete(Path.Combine(target, "a.x12"));
            PreProcessorsHelper.ExecuteActionOnFile("move", file, target);
            Assert.True(!File.Exists(file) && File.Exists(Path.Combine(target, "a.x12")));
            PreProcessorsHelper.ExecuteActionOnFile("delete", Path.Combine(target, "a.x12"));
            Assert.False(File.Exists(Path.Combine(target, "a.x12")));
        }

        [Fact]
        public void AcknowledgementPathsThatLeaveTheOutputFolderAreRefused()
        {
            var dir = NewDir();
            var settings = Settings(dir);
            var output = Path.Combine(dir, "out");
            // From out/f/TA1, three .. steps lead back to dir, so a written x.TA1 or y_1.999 would
            // land in dir itself.
            var isa = new NonParsableISAWithDefaults { InterchangeControlNumber = "../../../x" };

            // The TA1 writer must throw, while the 999 writer is expected to return without
            // writing. The missing files below check both.
            Assert.Throws<InvalidOperationException>(() => AcknowledgementHelper.WriteTA1CorruptedFilesToDisk("f", output, "TA1", isa, settings, false));
            AcknowledgementHelper.Write999FileToDisk(settings, "f", output, "../../../y", "1", "999", false);

            Assert.False(File.Exists(Path.Combine(dir, "x.TA1")));
            Assert.False(File.Exists(Path.Combine(dir, "y_1.999")));
        }
    }
}
