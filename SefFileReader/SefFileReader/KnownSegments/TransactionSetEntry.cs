/*
 * Holds the name of one transaction set entry, as given to its constructor.
 */
namespace SefFileReader.SefFileReader.KnownSegments
{
    public class TransactionSetEntry
    {
        public string Name { get; set; }
        public TransactionSetEntry(string Name, string Set)
        {
            this.Name = Name;
        }
    }
}
