using System;
using SefFileReader;

// Prints the header and the supported transaction sets of the .sef file given as argument.
class Program
{
    static void Main(string[] args)
    {
        SefFile sef = SefReader.ParseSefFile(args[0]);
        Console.WriteLine($"{sef.Header.Name}: {sef.Header.Description} ({sef.Header.Agency} {sef.Header.FunctionalGroupVersion} {sef.Header.StandardImplementation})");
        Console.WriteLine("Transaction sets: " + string.Join(", ", sef.SupportedTransactionSets));
    }
}
