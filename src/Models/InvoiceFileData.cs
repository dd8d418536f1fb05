/*
 * Pairs a file name with its raw bytes; text formatting shows only the name.
 */
using System;

namespace Jalvalia.Models
{
    public class InvoiceFileData
    {
        public string FileName { get; set; }
        public Byte[] DataArray { get; set; }

        public override string ToString()
        {
            return FileName;
        }
    }
}
