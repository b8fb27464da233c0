/*
 * Checks the SEF reader: header fields and transaction-set ids parsed from SEF text, bracket-group
 * extraction with nested groups, and the failure when the .INI section is absent.
 */
using System;
using SefFileReader;
using SefFileReader.SefFileReader.KnownSegments;
using Xunit;

namespace Tests
{
    public class SefReaderTests
    {
        [Fact]
        public void ParsesHeaderAndTransactionSets()
        {
            // The .INI line splits on commas into name, an empty field, version, agency,
            // implementation and description; the empty field is not asserted.
            var sef = SefReader.ParseSefString(".VER 1.6\r\n.INI\r\n837_X222,,005 010 X222 A1,X,X12-5010,Health Care Claim: Professional\r\n.SETS\r\n837=^[ST,M]\r\n835=^[ST,M]\r\n.SEGS\r\n");

            Assert.Equal("837_X222", sef.Header.Name);
            Assert.Equal("005 010 X222 A1", sef.Header.FunctionalGroupVersion);
            Assert.Equal("X", sef.Header.Agency);
            Assert.Equal("X12-5010", sef.Header.StandardImplementation);
            Assert.Equal("Health Care Claim: Professional", sef.Header.Description);
            // Each .SETS line contributes the id before its "=", in file order.
            Assert.Equal(new[] { "837", "835" }, sef.SupportedTransactionSets);
        }

        [Theory]
        [InlineData("[a[b]c]x", "[a[b]c]")]
        [InlineData("x[a[b][c]d]x", "[a[b][c]d]")]
        public void SubstringTillClosingBracketsTakesTheWholeGroup(string input, string group)
        {
            // The helper starts at the given opening bracket and returns text through its matching
            // close, so "[a[b]c]x" gives "[a[b]c]" and inner groups do not end it early.
            Assert.Equal(group, input.SubstringTillClosingBrackets(input.IndexOf('['), '[', ']'));
        }

        [Fact]
        public void FileWithoutIniSectionFails()
        {
            // Assert.Throws requires exactly System.Exception, so a derived exception type would
            // fail this test.
            var ex = Assert.Throws<Exception>(() => SefReader.ParseSefString(".VER 1.6\n.SETS\n837=^[ST]\n"));
            Assert.Contains("ini segment", ex.Message);
        }
    }
}
