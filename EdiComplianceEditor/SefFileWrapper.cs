/*
 * Pairs a parsed SEF structure with its source: a file on disk, flagged custom, or a string read
 * from an assembly resource, labelled with a fixed provider name. ToString shows the header name.
 */
using EmbeddedResourcesHandler;
using SefFileReader;
using System.Linq;
using System.Reflection;

namespace EdiComplianceEditor
{
    internal class SefFileWrapper
    {
        public SefFile Structure { get; set; }

        public bool CustomSef { get; set; }

        public string Provider { get; set; }

        public string PhysicalPath { get; set; }

        public SefFileWrapper(string path)
        {
            Structure = SefReader.ParseSefFile(path);
            CustomSef = true;
            Provider = "Custom";
            PhysicalPath = path;
        }

        public SefFileWrapper(Assembly asm, string sefFileName)
        {
            Structure = SefReader.ParseSefString(asm.GetFileString(sefFileName));
            CustomSef = false;
            Provider = "HIPAA suite";
            // Keeps the text after the last "SEF_Files." marker, so "Res.SEF_Files.837.sef"
            // becomes "Embedded: 837.sef"; a name without the marker stays whole.
            PhysicalPath = $"Embedded: {sefFileName.Split(new[] { "SEF_Files." }, System.StringSplitOptions.RemoveEmptyEntries).Last()}";
        }

        public override string ToString() => Structure.Header.Name;
    }
}
