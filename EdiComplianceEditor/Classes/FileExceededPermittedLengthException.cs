/*
 * The message reports sizes in whole MB using integer division, so 157286400 bytes against a
 * 104857600 limit reads 150MB against 100MB.
 */
using System;

namespace EdiComplianceEditor.Classes
{
    public class FileExceededPermittedLengthException : Exception
    {
        public FileExceededPermittedLengthException(string fileName, long fileLength, long permittedLength)
                : base(String.Format("File {0} exceeded maximum allowed length of {1}MB being {2}MB",
                fileName, permittedLength / 1024 / 1024, fileLength / 1024 / 1024))
        { }
    }
}
