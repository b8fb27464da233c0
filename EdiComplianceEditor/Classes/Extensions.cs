/*
 * Serializes a DataSet to an indented UTF-8 XML string. Before serializing, it replaces angle
 * brackets in every string cell with parentheses. The DataSet passed in is modified in place, so
 * the caller's data keeps the replaced characters afterwards.
 */
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace EdiComplianceEditor.Classes
{
    public static class Extensions
    {
        public static string ToXml(this DataSet ds)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter xw = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = Encoding.UTF8, Indent = true, OmitXmlDeclaration = false, NewLineHandling = NewLineHandling.Replace }))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(DataSet));
                    // Sanitize the DataSet before serialization
                    SanitizeDataSet(ds);
                    xs.Serialize(xw, ds);
                }
                return UTF8Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        private static void SanitizeDataSet(DataSet ds)
        {
            foreach (DataTable table in ds.Tables)
            {
                foreach (DataRow row in table.Rows)
                {
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        // Only string cells are touched; for example, "<ISA>" becomes "(ISA)",
                        // while numbers and DBNull values are left as they are.
                        if (row[i] is string value)
                        {
                            // Replace angle brackets with parentheses
                            row[i] = value.Replace("<", "(").Replace(">", ")");
                        }
                    }
                }
            }
        }
    }
}
