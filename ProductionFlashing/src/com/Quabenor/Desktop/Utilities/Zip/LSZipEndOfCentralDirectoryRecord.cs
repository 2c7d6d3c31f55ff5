using System.IO;

namespace com.Quabenor.Desktop.Utilities.Zip
{
    /// <summary>
    /// Class for a zip End of Central Directory record according to the Zip specifications 
    /// </summary>
    public class LSZipEndOfCentralDirectoryRecord
    {

        public ushort NumberOfThisDisk { get; set; }

        public ushort NumberOfTheDiskWithTheStart { get; set; }

        public ushort TotalNumberOfEntriesOnThisDisk { get; set; }

        public ushort TotalNumberOfEntries { get; set; }

        public uint SizeOfTheCentralDirectory { get; set; }

        /// <summary>
        /// Offset in bytes to the start of the first Central Directory record that deals with entries in this .zip file
        /// </summary>
        public uint OffsetOfStartOfCentralDirectory { get; set; }

        public ushort ZIPFileCommentLength { get; set; }

        public string ZIPFileComment { get; set; }




        /// <summary>
        /// Read a Zip File's End of Central Directory record from a stream. The assumption that this method caller makes is that the stream's
        /// starting position is at the very beginning of the record
        /// 
        /// The return is the number of bytes that should be read to get past this record
        /// </summary>
        public long Read(BinaryReader br)
        {
            // The record's 0x06054b50 signature is not read here, so the caller must already have
            // consumed it; Write emits it, so the byte counts of Read and Write differ by four.
            long startingPosition = br.BaseStream.Position;
            NumberOfThisDisk = br.ReadUInt16();
            NumberOfTheDiskWithTheStart = br.ReadUInt16();
            TotalNumberOfEntriesOnThisDisk = br.ReadUInt16();
            TotalNumberOfEntries = br.ReadUInt16();
            SizeOfTheCentralDirectory = br.ReadUInt32();
            OffsetOfStartOfCentralDirectory = br.ReadUInt32();
            ZIPFileCommentLength = br.ReadUInt16();
            // ZIPFileComment stays unchanged when the length is zero, so a reused instance can
            // keep an older comment.
            if (ZIPFileCommentLength > 0)
            {
                // ReadChars counts characters in the reader's encoding, so the comment length is
                // in bytes only for single-byte text.
                ZIPFileComment = new string(br.ReadChars(ZIPFileCommentLength));
            }
            // For a record with no comment this returns 18: four 16-bit fields, two 32-bit fields
            // and the 16-bit comment length.
            return br.BaseStream.Position - startingPosition;
        }


        /// <summary>
        /// Write the contents of this record to a stream
        /// </summary>
        internal void Write(BinaryWriter bw)
        {
            // The signature is written little-endian as 50 4B 05 06, the marker that readers
            // search for from the end of the file.
            bw.Write(LSZipConstants.EndOfCentralDirectoryRecordSignature);
            bw.Write(NumberOfThisDisk);
            bw.Write(NumberOfTheDiskWithTheStart);
            bw.Write(TotalNumberOfEntriesOnThisDisk);
            bw.Write(TotalNumberOfEntries);
            bw.Write(SizeOfTheCentralDirectory);
            bw.Write(OffsetOfStartOfCentralDirectory);
            bw.Write(ZIPFileCommentLength);
            if (ZIPFileCommentLength > 0)
            {
                // ZIPFileComment must hold at least ZIPFileCommentLength characters, or
                // ToCharArray throws.
                char[] fileComment = ZIPFileComment.ToCharArray(0, ZIPFileCommentLength);
                bw.Write(fileComment);
            }

        }
    }
}
