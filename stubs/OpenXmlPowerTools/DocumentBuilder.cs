// Stand-in for the OpenXmlPowerTools library (OpenXmlPowerTools namespace): joins Word documents' bodies on DocumentFormat.OpenXml.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace OpenXmlPowerTools
{
    /// <summary>
    /// A Word document held as the bytes of its package.
    /// </summary>
    public class WmlDocument
    {
        public string FileName { get; }
        public byte[] DocumentByteArray { get; }

        public WmlDocument(string fileName, MemoryStream memStream)
        {
            FileName = fileName;
            DocumentByteArray = memStream.ToArray();
        }

        public void WriteByteArray(Stream stream) => stream.Write(DocumentByteArray, 0, DocumentByteArray.Length);
    }

    public class Source
    {
        public WmlDocument WmlDocument { get; }

        /// <summary>
        /// Each document keeps its own sections (the callers pass true).
        /// </summary>
        public Source(WmlDocument source, bool keepSections)
        {
            WmlDocument = source;
        }
    }

    public static class DocumentBuilder
    {
        /// <summary>
        /// The first document is the base (its styles and parts are kept); the body content of
        /// each next one is appended in list order. Only body elements are copied, not the parts
        /// they may refer to (images, headers, numbering).
        /// </summary>
        public static WmlDocument BuildDocument(List<Source> sources)
        {
            using (var result = new MemoryStream())
            {
                sources[0].WmlDocument.WriteByteArray(result);

                using (var doc = WordprocessingDocument.Open(result, true))
                {
                    var body = doc.MainDocumentPart.Document.Body;

                    foreach (var source in sources.Skip(1))
                    using (var srcDoc = WordprocessingDocument.Open(new MemoryStream(source.WmlDocument.DocumentByteArray), false))
                    {
                        var lastSection = body.Elements<SectionProperties>().LastOrDefault();
                        lastSection?.Remove();

                        // The section so far ends on a paragraph of its own, and the source's
                        // final section becomes the document's last one.
                        if (lastSection != null)
                            body.Append(new Paragraph(new ParagraphProperties(lastSection)));

                        foreach (var element in srcDoc.MainDocumentPart.Document.Body.Elements())
                            body.Append(element.CloneNode(true));
                    }

                    doc.MainDocumentPart.Document.Save();
                }

                return new WmlDocument(sources[0].WmlDocument.FileName, result);
            }
        }
    }
}
