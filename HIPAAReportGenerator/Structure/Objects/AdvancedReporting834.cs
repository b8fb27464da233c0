/*
 * Holds the values that fill a Word report template's [[...]] placeholders, together with the rows
 * the report lists. WordTemplateInfo carries the common header fields and an error table.
 * AdvancedReporting834 adds counts, party names and identifiers, and a member table. Each class
 * exposes ValuesToReplace, a placeholder-to-value dictionary of the kind GenerateWord takes.
 */
using System.Collections.Generic;
using System.Data;

namespace HIPAAReportGenerator.Structure.Objects
{
    public class WordTemplateInfo
    {
        public string FileName { get; set; }
        public string TransactionType { get; set; }
        public string UsedSef { get; set; }
        public string EdiVersion { get; set; }
        public string ProcessingDate { get; set; }
        public DataTable Errors { get; set; }

        /// <summary>
        /// ProcessingDate defaults to empty, and ValuesToReplace turns an empty value into the
        /// current time.
        /// </summary>
        public WordTemplateInfo(DataTable errors, string fileName, string transactionType, string usedSef, string ediVersion, string processingDate = "")
        {
            FileName = fileName;
            TransactionType = transactionType;
            UsedSef = usedSef;
            EdiVersion = ediVersion;
            ProcessingDate = processingDate;
            Errors = errors;
        }

        /// <summary>
        /// A new dictionary is built on every read, so when no date was given, [[date]] shows the
        /// moment of each read in the "f" pattern (long date, short time). Errors must be non-null
        /// here, because [[number-of-errors]] reads its row count. A null value passed on to
        /// string.Replace removes the placeholder from the text.
        /// </summary>
        public Dictionary<string, string> ValuesToReplace => new Dictionary<string, string>()
        {
            {"[[filename]]", FileName}, {"[[type]]", TransactionType},
            {"[[seff]]", UsedSef}, {"[[version]]", EdiVersion},
            {"[[date]]", ProcessingDate == string.Empty ? System.DateTime.Now.ToString("f") : ProcessingDate},
            {"[[number-of-errors]]", Errors.Rows.Count.ToString()},
        };

    }

    /// <summary>
    /// Errors is left null for this type, and its rows are kept in Members instead.
    /// </summary>
    public class AdvancedReporting834 : WordTemplateInfo
    {
        public DataTable Members { get; private set; }
        public string Reference { get; private set; }
        public string Purpose { get; private set; }
        public string InterchangeCount { get; private set; }
        public string FunctionalGroupCount { get; private set; }
        public string TransactionCount { get; private set; }
        public string PayerName { get; private set; }
        public string PayerId { get; private set; }
        public string SponsorName { get; private set; }
        public string SponsorId { get; private set; }
        public string TpaName { get; private set; }
        public string TpaId { get; private set; }
        public string TotalSegmentCount { get; private set; }
        public string MembersCount { get; private set; }
        public string SubscribersCount { get; private set; }
        public string SubscribersWithDependentsCount { get; private set; }
        public string SubscribersWithoutDependentsCount { get; private set; }
        public string TotalDependentsCount { get; private set; }
        public string DTPs { get; private set; }

        /// <summary>
        /// Every argument is stored as given. The counts are strings and are inserted into the
        /// document exactly as passed.
        /// </summary>
        public AdvancedReporting834(DataTable members, string fileName, string transactionType, string usedSef, string ediVersion, string processingDate, string reference, string purpose, string interchangeCount, string functionalGroupCount, string transactionCount, string payerName, string payerId, string sponsorName, string sponsorId, string tpaName, string tpaId, string totalSegmentCount, string membersCount, string subscribersCount, string subscribersWithDependentsCount, string subscribersWithoutDependentsCount, string totalDependentsCount, string dtps) : base(null, fileName, transactionType, usedSef, ediVersion, processingDate)
        {
            Members = members;
            Reference = reference;
            Purpose = purpose;
            InterchangeCount = interchangeCount;
            FunctionalGroupCount = functionalGroupCount;
            TransactionCount = transactionCount;
            PayerName = payerName;
            PayerId = payerId;
            SponsorName = sponsorName;
            SponsorId = sponsorId;
            TpaName = tpaName;
            TpaId = tpaId;
            TotalSegmentCount = totalSegmentCount;
            MembersCount = membersCount;
            SubscribersCount = subscribersCount;
            SubscribersWithDependentsCount = subscribersWithDependentsCount;
            SubscribersWithoutDependentsCount = subscribersWithoutDependentsCount;
            TotalDependentsCount = totalDependentsCount;
            DTPs = dtps;
        }

        /// <summary>
        /// This member hides the base member instead of overriding it, so a reference typed as
        /// WordTemplateInfo still gets the base dictionary. It must be read through an
        /// AdvancedReporting834 reference to get these keys, and it has no [[number-of-errors]]
        /// entry.
        /// </summary>
        public new Dictionary<string, string> ValuesToReplace => new Dictionary<string, string>()
        {
            {"[[filename]]", FileName}, {"[[type]]", TransactionType},
            {"[[seff]]", UsedSef}, {"[[version]]", EdiVersion},
            {"[[date]]", ProcessingDate == string.Empty ? System.DateTime.Now.ToString("f") : ProcessingDate},
            {"[[reference]]", Reference}, {"[[purpose]]", Purpose},
            {"[[interchangecount]]", InterchangeCount}, {"[[functionalcount]]", FunctionalGroupCount},
            {"[[transactioncount]]", TransactionCount}, {"[[payername]]", PayerName},
            {"[[payerid]]", PayerId}, {"[[sponsorname]]", SponsorName},
            {"[[sponsorid]]", SponsorId}, {"[[tpaname]]", TpaName},
            {"[[tpaidentifier]]", TpaId}, {"[[totalsegmentcount]]", TotalSegmentCount},
            {"[[memberscount]]", MembersCount}, {"[[subscriberscount]]", SubscribersCount},
            {"[[subwithdep]]", SubscribersWithDependentsCount}, {"[[subwodep]]", SubscribersWithoutDependentsCount},
            {"[[totaldependentscount]]", TotalDependentsCount}, {"[[dtps]]", DTPs}
        };
    }
}
