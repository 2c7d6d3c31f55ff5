/*
 * Defines the ZIP format's four-byte record signatures as 32-bit integers, so a UInt32 read
 * little-endian from archive bytes can be compared with them directly.
 */
using System;

namespace com.Quabenor.Desktop.Utilities.Zip
{
	/// <summary>
	/// Constants used by the LSZip classes.
	/// </summary>

    class LSZipConstants
    {
        // Integer-based signatures associated with ZIP documents

        public const UInt32 LocalFileHeaderSignature = (UInt32)'P' | (UInt32)'K' << 8 | (UInt32)0x03 << 16 | (UInt32)0x04 << 24;
        /// <summary>
        /// Each value puts 'P' (0x50) in the lowest byte and 'K' (0x4B) next, then two
        /// record-specific bytes; here 0x07 and 0x08 give bytes 50 4B 07 08 in file order.
        /// </summary>
        public const UInt32 DataDescriptorSignature = (UInt32)'P' | (UInt32)'K' << 8 | (UInt32)0x07 << 16 | (UInt32)0x08 << 24;
        public const UInt32 ArchiveExtraDataRecordSignature = (UInt32)'P' | (UInt32)'K' << 8 | (UInt32)0x06 << 16 | (UInt32)0x08 << 24;
        public const UInt32 CentralDirectoryStructure_FileHeaderSignature = (UInt32)'P' | (UInt32)'K' << 8 | (UInt32)0x01 << 16 | (UInt32)0x02 << 24;
        public const UInt32 CentralDirectoryStructure_DigitalSignatureSignature = (UInt32)'P' | (UInt32)'K' << 8 | (UInt32)0x05 << 16 | (UInt32)0x05 << 24;
        public const UInt32 Zip64EndOfCentralDirectoryRecordSignature = (UInt32)'P' | (UInt32)'K' << 8 | (UInt32)0x06 << 16 | (UInt32)0x06 << 24;
        public const UInt32 Zip64EndOfCentralDirectoryLocatorSignature = (UInt32)'P' | (UInt32)'K' << 8 | (UInt32)0x06 << 16 | (UInt32)0x07 << 24;
        public const UInt32 EndOfCentralDirectoryRecordSignature = (UInt32)'P' | (UInt32)'K' << 8 | (UInt32)0x05 << 16 | (UInt32)0x06 << 24;
    }
}
