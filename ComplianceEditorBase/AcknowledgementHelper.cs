/*
 * Turns parsed X12 interchanges into 999 and TA1 acknowledgement files, and falls back to a raw
 * ISA scan when a file yields no interchanges. The list overloads fan out to the
 * single-interchange overloads. Those validate, build the text with Ack999Generator or
 * TA1Generator, and pass it to a writer. The writers pick a flat or per-file-subfolder path from
 * settings and route each file name through CombineWithinDirectory. Argument checks sit outside
 * each try block, so they escape to the caller or to the enclosing overload's catch; other
 * failures are logged to the console, and only WriteTA1CorruptedFilesToDisk rethrows them.
 */
using AuroraParser;
using AuroraParser.EDIGenerator.Ack999Line.Assembly;
using AuroraParser.EDIGenerator.TA1Line.Assembly;
using HIPAABase;
using HIPAAsuite.AuroraParser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ComplianceEditorBase
{
	public static class AcknowledgementHelper
	{
		/// <summary>
		/// Runs the single-interchange overload for each item in order. That overload catches its
		/// own failures, so one bad interchange does not stop the rest. A null item, however, makes
		/// it throw ArgumentNullException before its try; the catch below takes that, and every
		/// later interchange is skipped.
		/// </summary>
		public static void Generate999Acknowledgements(string fileName, List<AuroraParser.Interchange> interchanges, ApplicationRegSettings settings, bool debug = true)
		{
			if (interchanges == null)
				throw new ArgumentNullException(nameof(interchanges));
			if (settings == null)
				throw new ArgumentNullException(nameof(settings));

			try
			{
				foreach (AuroraParser.Interchange interchange in interchanges)
				{
					Generate999Acknowledgements(fileName, interchange, settings, debug);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine($"Error generating 999 acknowledgements: {ex.Message}");
			}
		}

		public static void Generate999Acknowledgements(string filename, Interchange interchange, ApplicationRegSettings settings, bool debug = true)
		{
			if (interchange == null)
				throw new ArgumentNullException(nameof(interchange));
			if (settings == null)
				throw new ArgumentNullException(nameof(settings));

			try
			{
				// Passed by ref to every Ack999Generator built for this interchange, so whatever
				// value one group's generator leaves here is the starting value for the next
				// group; it starts again at 0 only on a new call.
				int impliedAcceptCode = 0;
				foreach (FunctionalGroup fg in interchange.FunctionalGroups)
				{
					if (debug)
					{
						Console.WriteLine($"Generating 999 for FG: {fg.GS.GroupControlNumber}");
						Console.WriteLine("========================= 999 =========================");
					}

					// The whole interchange is validated again on each functional-group pass, so
					// every group's generator receives the same interchange-wide list, reduced to
					// errors that implement IPositionalEDIError.
					var validator = Validator.GetValidator(interchange);
					validator.ValidateInterchange();
					var errors = validator.Errors.OfType<IPositionalEDIError>().ToList();

					Ack999Generator ack = new(
						fg,
						errors,
						settings.NOCLRFInACK,
						ref impliedAcceptCode,
						settings.AllowPartialAcceptance,
						settings.PartialAcceptanceCode999
					);


					// Write999FileToDisk logs its own write failures, but its argument checks
					// throw. A blank group control number, for example, raises
					// ArgumentNullException here; the catch below logs it, and the remaining
					// groups get no 999.
					Write999FileToDisk(settings, filename, settings.Dir999Path, interchange.ISA.InterchangeControlNumber, fg.GS.GroupControlNumber, ack.ToString(), debug);

					if (debug)
					{
						Console.WriteLine(ack.ToString());
						Console.WriteLine("========================= 999 =========================");
						Console.WriteLine();
						Console.WriteLine();
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine($"Error generating 999 acknowledgement: {ex.Message}");
			}
		}

		/// <summary>
		/// Parsed interchanges win: when the list has any item, each gets a validated TA1 and the
		/// method returns. Only a null or empty list reaches the fallback, which rescans filePath
		/// for ISA segments and answers each with a TA1.
		/// </summary>
		public static void GenerateTA1Acknowledgements(string filePath, List<Interchange> interchanges, ApplicationRegSettings settings, bool debug = true)
		{
			if (string.IsNullOrWhiteSpace(filePath))
				throw new ArgumentNullException(nameof(filePath));
			if (settings == null)
				throw new ArgumentNullException(nameof(settings));

			try
			{
				if (interchanges is not null && interchanges.Count > 0)
				{
					foreach (Interchange interchange in interchanges)
					{
						// Only the bare name is passed on, so a path ending in claims.x12 gives
						// claims, which the writer uses as subfolder or file-name prefix.
						GenerateTA1Acknowledgements(Path.GetFileNameWithoutExtension(filePath), interchange, settings, debug);
					}

					return;
				}

				List<NonParsableISAWithDefaults> nonParsableISAWithDefaults = ISASegmentsFinder.FindISASegments(filePath);

				// Log the parsed ISA segments for debugging
				Console.WriteLine($"Found {nonParsableISAWithDefaults.Count} ISA segments:");
				// This logging runs whether or not debug is set, as does the TA1 echo in the loop
				// below.
				foreach (var isa in nonParsableISAWithDefaults)
				{
					Console.WriteLine("--------------------------------------------------");
					Console.WriteLine($"Receiver: [{isa.ReceiverIDQualifier}:{isa.ReceiverID}]");
					Console.WriteLine($"Sender: [{isa.SenderIDQualifier}:{isa.SenderID}]");
					Console.WriteLine($"Interchange Date: {isa.InterchangeDate} (yyMMdd)");
					Console.WriteLine($"Interchange Time: {isa.InterchangeTime} (HHmm)");
					Console.WriteLine($"Interchange Control Number: {isa.InterchangeControlNumber}");
					Console.WriteLine("--------------------------------------------------\n");
				}

				// Provide a clear message if no ISA segments are found
				if (nonParsableISAWithDefaults.Count == 0)
				{
					Console.WriteLine("No valid ISA segments found.");
				}

				foreach (NonParsableISAWithDefaults isaWithDefaults in nonParsableISAWithDefaults)
				{
					Console.WriteLine("========================= TA1 =========================");

					// The note code is fixed here; settings.DefaultTA1RejectionCode is used only
					// on the parsed-interchange path.
					TA1Generator ta1 = new(isaWithDefaults, settings.NOCLRFInACK, InterchangeNote.InterchangeNoteCodeEnum.I15_InterchangeControlNumberMismatchDetected);

					// This writer rethrows after logging, so a failed write for one ISA ends the
					// loop in the catch below and later ISAs get no TA1.
					WriteTA1CorruptedFilesToDisk(Path.GetFileNameWithoutExtension(filePath), settings.DirTA1Path, ta1.ToString(), isaWithDefaults, settings ,debug);
					Console.WriteLine(ta1.ToString());

					Console.WriteLine("========================= TA1 =========================");
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine($"Error generating TA1 acknowledgements: {ex.Message}");
			}
		}

		public static void GenerateTA1Acknowledgements(string fileName, Interchange interchange, ApplicationRegSettings settings, bool debug = true)
		{
			if (interchange == null)
				throw new ArgumentNullException(nameof(interchange));
			if (settings == null)
				throw new ArgumentNullException(nameof(settings));

			try
			{
				if (debug)
				{
					Console.WriteLine($"Generating TA1 for interchange: {interchange.ISA.InterchangeControlNumber}");
					Console.WriteLine("========================= TA1 =========================");
				}


				var validator = Validator.GetValidator(interchange);
				validator.ValidateInterchange();
				// Because of the null-conditional, a null Errors collection reaches TA1Generator
				// as a null list, not an empty one.
				var errors = validator.Errors?.OfType<IPositionalEDIError>().ToList();
				TA1Generator ta1 = new(interchange, errors, settings.NOCLRFInACK, settings.DefaultTA1RejectionCode);
				WriteTA1FileToDisk(settings, fileName, settings.DirTA1Path, interchange, ta1.ToString(), debug);
				
				if (debug)
				{
					Console.WriteLine(ta1.ToString());
					Console.WriteLine("========================= TA1 =========================");
					Console.WriteLine();
					Console.WriteLine();
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine($"Error generating TA1 acknowledgement: {ex.Message}");
			}
		}

		/// <summary>
		/// Writes directory/fileName_ICN.TA1 when DontGenerateSubdir is set, otherwise
		/// directory/fileName/TA1/ICN.TA1. With fileName claims and control number 000000001 that
		/// is out/claims_000000001.TA1 or out/claims/TA1/000000001.TA1. Failures after the argument
		/// checks are logged and swallowed.
		/// </summary>
		static void WriteTA1FileToDisk(ApplicationRegSettings settings, string fileName, string directory, Interchange interchange, string ta1Content, bool debug = true)
		{
			if (interchange == null)
				throw new ArgumentNullException(nameof(interchange));
			if (string.IsNullOrWhiteSpace(ta1Content))
				throw new ArgumentNullException(nameof(ta1Content));
			if (string.IsNullOrWhiteSpace(directory))
				throw new ArgumentNullException(nameof(directory));

			try
			{
				string ta1Directory = settings.DontGenerateSubdir ? directory : Path.Combine(directory, fileName, "TA1");
				string ta1FilePath = CombineWithinDirectory(ta1Directory,settings.DontGenerateSubdir ?fileName + "_"+ interchange.ISA.InterchangeControlNumber  + ".TA1" : interchange.ISA.InterchangeControlNumber  + ".TA1");

				if (!Directory.Exists(ta1Directory))
				{
					Directory.CreateDirectory(ta1Directory);
				}

				File.WriteAllText(ta1FilePath, ta1Content);

				if (debug)
				{
					Console.WriteLine($"TA1 file written: {ta1FilePath}");
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine($"Error writing TA1 file: {ex.Message}");
			}
		}
		/// <summary>
		/// Uses the same path layout as WriteTA1FileToDisk but takes its control number from a
		/// raw-scanned ISA. Unlike that method, it rethrows every failure after logging.
		/// </summary>
		public static void WriteTA1CorruptedFilesToDisk(
	string fileName,
	string directory,
	string TA1,
	NonParsableISAWithDefaults ISA,
	ApplicationRegSettings settings,
	bool debug = true)
		{

			if (ISA == null)
				throw new ArgumentNullException(nameof(ISA));

			if (string.IsNullOrWhiteSpace(directory))
				throw new ArgumentNullException(nameof(directory));

			if (string.IsNullOrWhiteSpace(TA1))
				throw new ArgumentNullException(nameof(TA1), "TA1 content cannot be null or empty.");

			try
			{
				// Combine the output directory and subdirectory safely.
				string ta1Directory = settings.DontGenerateSubdir ? directory : Path.Combine(directory, fileName, "TA1");

				// Use InterchangeControlNumber directly for the filename.
				string ta1FilePath = CombineWithinDirectory(ta1Directory,settings.DontGenerateSubdir ?fileName + "_" + ISA.InterchangeControlNumber + ".TA1" :ISA.InterchangeControlNumber + ".TA1");

				// Ensure the directory exists.
				if (!Directory.Exists(ta1Directory))
				{
					Directory.CreateDirectory(ta1Directory);
				}

				// Write the content to the file.
				File.WriteAllText(ta1FilePath, TA1);

				if (debug)
				{
					Console.WriteLine($"TA1 file written successfully: {ta1FilePath}");
				}
			}
			catch (IOException ioEx)
			{
				Console.WriteLine($"IO Error writing TA1 file: {ioEx.Message}");
				throw;
			}
			catch (Exception ex)
			{
				Console.WriteLine($"Unexpected error writing TA1 file: {ex.Message}");
				throw;
			}
		}

		/// <summary>
		/// Builds directory/fileName_ICN_GCN.999 when DontGenerateSubdir is set, else
		/// directory/fileName/999/ICN_GCN.999. For example, control numbers 1 and 5 give
		/// claims_1_5.999 or claims/999/1_5.999. Here the folder is created before
		/// CombineWithinDirectory checks the name.
		/// </summary>
		public static void Write999FileToDisk(ApplicationRegSettings settings, string fileNameWithoutExtension, string directory, string interchangeControlNumber, string groupControlNumber, string str999, bool debug = true)
		{
			if (string.IsNullOrWhiteSpace(directory))
				throw new ArgumentNullException(nameof(directory));
			if (string.IsNullOrWhiteSpace(interchangeControlNumber))
				throw new ArgumentNullException(nameof(interchangeControlNumber));
			if (string.IsNullOrWhiteSpace(groupControlNumber))
				throw new ArgumentNullException(nameof(groupControlNumber));
			if (string.IsNullOrWhiteSpace(str999))
				throw new ArgumentNullException(nameof(str999));

			try
			{
				string _999Directory = settings.DontGenerateSubdir ? directory : Path.Combine(directory, fileNameWithoutExtension, "999");
				if (!Directory.Exists(_999Directory))
				{
					Directory.CreateDirectory(_999Directory);
				}

				string _999FilePath = CombineWithinDirectory(_999Directory, settings.DontGenerateSubdir ? fileNameWithoutExtension+"_"+interchangeControlNumber + "_" + groupControlNumber + ".999" : interchangeControlNumber + "_" + groupControlNumber + ".999");

				File.WriteAllText(_999FilePath, str999);

				if (debug)
				{
					Console.WriteLine($"999 file written: {_999FilePath}");
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine($"Error writing 999 file: {ex.Message}");
			}
		}

		/// <summary>
		/// Rejects the combined path unless its full form lies under the full path of directory.
		/// The added trailing separator stops a sibling such as acks2 from matching the prefix
		/// acks. GetFullPath collapses .. segments, so ..\x.TA1 resolves outside and throws. A
		/// rooted name also fails, because Path.Combine then returns it unchanged. Case is ignored.
		/// </summary>
		private static string CombineWithinDirectory(string directory, string fileName)
		{
			string combined = Path.Combine(directory, fileName);
			string baseFullPath = Path.GetFullPath(directory);
			if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				baseFullPath += Path.DirectorySeparatorChar;
			if (!Path.GetFullPath(combined).StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
				throw new InvalidOperationException("Acknowledgement file path must stay within the output directory.");
			return combined;
		}
	}
}
