/*
 * Exports the warnings tables of a list of ComplianceChecker objects as report files under the
 * ExportPath registry setting, with boolean settings choosing the formats. Word output is one
 * document per checker or one merged document. The Excel settings give per-checker xlsx or CSV,
 * one combined CSV, or one combined workbook, and JSON and XML are separate optional exports. The
 * enabled formats run in that order inside one try, so an exception skips every later format, and
 * messages appear only when hideErrors is false.
 */
#region Using Directives

using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using HIPAABase;
using HIPAAsuite.AuroraParser;
using HIPAAReportGenerator;
using HIPAAUtilities;
using AuroraParser;
using System.Xml.Serialization;

#endregion

namespace EdiComplianceEditor.Classes
{
	public static class ReportGeneratorWrapper
	{
		public static void GenerateForms(List<ComplianceChecker> ComplianceCheckers, bool hideErrors = true)
		{
			RegistryBase settings = RegistryBase.GetInstance("HIPAAComplianceEditor");

			if (ComplianceCheckers == null || !ComplianceCheckers.Any())
			{
				return;
			}

			// RemoveAll edits the caller's list in place, so checkers with no warning rows
			// disappear for the caller too and every export below skips them.
			if (settings.BooleanValue("dontGenerateForValidFiles"))
			{
				ComplianceCheckers.RemoveAll(cc => cc.Warnings.Rows.Count == 0);
			}

			try
			{
				string output = settings["ExportPath"].ToString();

				if (!Directory.Exists(output))
				{
					// A null DirectoryInfo is treated like a failed create; either way the method
					// returns without writing any report.
					if (Directory.CreateDirectory(output)?.Exists != true)
					{
						if (!hideErrors)
						{
							HIPAABase.Messages.HIPAAMessageBox.ShowError("Could not find or create the specified reports export directory", "Error!");
						}
						return;
					}
				}

				if (settings.BooleanValue("ExportWord"))
				{
					if (settings.BooleanValue("ExportWordPerEdiFile"))
					{
						foreach (ComplianceChecker cc in ComplianceCheckers)
						{
							// Header values come from the first functional group of the first
							// interchange; if any link in the chain is null, [[type]] and
							// [[version]] are null.
							FunctionalGroup functionalGroup = cc?.parser?.Handler?.Interchanges?.FirstOrDefault()?.FunctionalGroups?.FirstOrDefault();
							Dictionary<string, string> headerDictionary = new()
							{
								{ "[[filename]]", cc.ShortFileName },
								{ "[[type]]", functionalGroup?.TransactionType },
								{ "[[version]]", functionalGroup?.X12VersionString },
								{ "[[seff]]", string.Empty },
								{ "[[date]]", DateTime.Now.ToString("f") },
								{ "[[number-of-errors]]", cc.Warnings.Rows.Count.ToString() }
							};

							using NativeOpenXMLReportGenerator nativeOpenXMLReportGenerator = new();
							MemoryStream memoryStream = nativeOpenXMLReportGenerator.GenerateWord(headerDictionary, cc.Warnings);
							// The input extension is dropped, so claims.x12 becomes claims.docx,
							// and two checkers with the same short name target the same file.
							nativeOpenXMLReportGenerator.SaveFile(memoryStream, Path.Combine(output, $"{Path.GetFileNameWithoutExtension(cc.ShortFileName)}.docx"));
						}
					}
					else
					{
						using NativeOpenXMLReportGenerator nativeOpenXMLReportGenerator = new();

						// All documents are built in memory, then merged into one file named by
						// the current time in a 12-hour pattern with AM/PM and no colons.
						List<MemoryStream> memoryStreams = new();

						foreach (ComplianceChecker cc in ComplianceCheckers)
						{
							FunctionalGroup functionalGroup = cc?.parser?.Handler?.Interchanges?.FirstOrDefault()?.FunctionalGroups?.FirstOrDefault();
							Dictionary<string, string> headerDictionary = new()
							{
								{ "[[filename]]", cc.ShortFileName },
								{ "[[type]]", functionalGroup?.TransactionType },
								{ "[[version]]", functionalGroup?.X12VersionString },
								{ "[[seff]]", string.Empty },
								{ "[[date]]", DateTime.Now.ToString("f") },
								{ "[[number-of-errors]]", cc.Warnings.Rows.Count.ToString() }
							};

							memoryStreams.Add(nativeOpenXMLReportGenerator.GenerateWord(headerDictionary, cc.Warnings));
						}

						MemoryStream mergedMemoryStream = nativeOpenXMLReportGenerator.MergeWordFiles(memoryStreams.ToArray());
						nativeOpenXMLReportGenerator.SaveFile(mergedMemoryStream, Path.Combine(output, $"{DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss-tt")}.docx"));
					}
				}

				if (settings.BooleanValue("ExportExcel"))
				{
					if (settings.BooleanValue("ExportExcelPerEdiFile"))
					{
						// ExportCSV is read only inside the ExportExcel branch; here it swaps each
						// per-checker xlsx for a CSV.
						if (settings.BooleanValue("ExportCSV"))
						{
							foreach (ComplianceChecker cc in ComplianceCheckers)
							{
								using NativeOpenXMLReportGenerator nativeOpenXMLReportGenerator = new();
								nativeOpenXMLReportGenerator.SaveFile(nativeOpenXMLReportGenerator.GenerateCSV(cc.Warnings), Path.Combine(output, $"{Path.GetFileNameWithoutExtension(cc.ShortFileName)}.csv"));
							}
						}
						else
						{
							foreach (ComplianceChecker cc in ComplianceCheckers)
							{
								using NativeOpenXMLReportGenerator nativeOpenXMLReportGenerator = new();
								MemoryStream memoryStream = nativeOpenXMLReportGenerator.GenerateExcel(new Dictionary<string, DataTable>()
								{
									{ cc.ShortFileName, cc.Warnings }
								});
								nativeOpenXMLReportGenerator.SaveFile(memoryStream, Path.Combine(output, $"{Path.GetFileNameWithoutExtension(cc.ShortFileName)}.xlsx"));
							}
						}
					}
					else if (settings.BooleanValue("ExportCSV"))
					{
						using NativeOpenXMLReportGenerator nativeOpenXMLReportGenerator = new();

						List<DataTable> dataTables = new();

						foreach (ComplianceChecker cc in ComplianceCheckers)
						{
							// The copy leaves the checker's table unchanged. The new columns are
							// appended and then moved to ordinals 0 and 1, so columns A, B become
							// File Name, File Path, A, B, which the row loop's indexes 0 and 1
							// address.
							DataTable dataTable = cc.Warnings.Copy();
							DataColumn FileNameColumn = new("File Name", typeof(string));
							DataColumn FilePathColumn = new("File Path", typeof(string));
							dataTable.Columns.Add(FileNameColumn);
							dataTable.Columns.Add(FilePathColumn);
							FileNameColumn.SetOrdinal(0);
							FilePathColumn.SetOrdinal(1);

							foreach (DataRow dataRow in dataTable.Rows)
							{
								dataRow[0] = cc.ShortFileName;
								dataRow[1] = cc.FilePath;
							}

							dataTables.Add(dataTable);
						}

						nativeOpenXMLReportGenerator.SaveFile(nativeOpenXMLReportGenerator.GenerateCSV(dataTables), Path.Combine(output, $"{DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss-tt")}.csv"));
					}
					else
					{
						using (NativeOpenXMLReportGenerator nativeOpenXMLReportGenerator = new())
						{
							// ToDictionary keys sheets by ShortFileName and throws
							// ArgumentException on a duplicate name, which the outer catch turns
							// into skipped JSON and XML exports.
							nativeOpenXMLReportGenerator.SaveFile(nativeOpenXMLReportGenerator.GenerateExcel(ComplianceCheckers.ToDictionary(cc => cc.ShortFileName, cc => cc.Warnings)), Path.Combine(output, $"{DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss-tt")}.xlsx"));
						}
					}
				}

				if (settings.BooleanValue("ExportJSON"))
				{
					// FileState is Invalid when a checker has any warning row, and Details embeds
					// the whole warnings DataTable.
					File.WriteAllText(Path.Combine(output, $"{DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss-tt")}.json"), JsonConvert.SerializeObject(
						ComplianceCheckers.Select(cc => new
						{
							Name = cc.ShortFileName,
							Path = cc.FilePath,
							TransactionType = cc.TransactionType,
							ProcessedAt = DateTime.Now.ToString("F"),
							FileState = (cc.Warnings.Rows.Count > 0) ? "Invalid" : "Valid",
							WarningsFound = cc.Warnings.Rows.Count,
							Details = cc.Warnings
						}).ToList()));
				}

				if (settings.BooleanValue("ExportXML"))
				{
					string reportName = DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss-tt");

					DataSet dataSet = new(reportName);
					// A DataTable can belong to only one DataSet, so copies keep the checkers' own
					// tables out of this one.
					dataSet.Tables.AddRange(ComplianceCheckers.Select(cc => cc.Warnings.Copy()).ToArray());

					if (settings.BooleanValue("IncludeXMLMetadata"))
					{
						foreach (ComplianceChecker cc in ComplianceCheckers)
						{
							// Each metadata table is a Key/Value list named after the checker,
							// holding the same fields as the JSON export.
							DataTable dataTable = dataSet.Tables.Add($"{cc.ShortFileName}-Metadata");
							dataTable.Columns.AddRange(new DataColumn[] { new("Key"), new("Value") });
							dataTable.Rows.Add("Name", cc.ShortFileName);
							dataTable.Rows.Add("Path", cc.FilePath);
							dataTable.Rows.Add("TransactionType", cc.TransactionType);
							dataTable.Rows.Add("ProcessedAt", DateTime.Now.ToString("F"));
							dataTable.Rows.Add("FileState", (cc.Warnings.Rows.Count > 0) ? "Invalid" : "Valid");
							dataTable.Rows.Add("WarningsFound", cc.Warnings.Rows.Count);
						}
					}

					File.WriteAllText(Path.Combine(output, $"{reportName}.xml"), dataSet.ToXml());
				}

				if (!hideErrors)
				{
					// Reached only after every enabled export finished without an exception.
					HIPAABase.Messages.HIPAAMessageBox.ShowSuccess("Reports generated successfully!", "success");
				}
			}
			catch (Exception ex)
			{
				// With hideErrors set, a failure is swallowed with no message and no log.
				if (!hideErrors)
				{
					HIPAABase.Messages.HIPAAMessageBox.ShowError(ex.Message, "Error!");
				}
			}
		}
	}
}
