using System.IO;
using System.Text;

namespace com.Quabenor.Desktop.Utilities.Zip
{
    /// <summary>
    /// Class that implements the central directory file header, one for each file of the archive.
    /// </summary>
    public class LSZipCentralDirectoryStructureHeader
    {
        /// <summary>
        /// Gets or sets the version made by.
        /// </summary>
        /// <value>The version made by.</value>
        public ushort VersionMadeBy { get; set; }

        /// <summary>
        /// Gets or sets the version needed to extract.
        /// </summary>
        /// <value>The version needed.</value>
        public ushort VersionNeededToExtract { get; set; }

        /// <summary>
        /// Gets or sets the general purpose bit flag.
        /// </summary>
        /// <value>The general purpose bit flag.</value>
        public ushort GeneralPurposeBitFlag { get; set; }

        /// <summary>
        /// Gets or sets the compression method.
        /// </summary>
        /// <value>The compression method.</value>
        public ushort CompressionMethod { get; set; }

        /// <summary>
        /// Gets or sets the last mod file time.
        /// </summary>
        /// <value>The last mod file time.</value>
        public ushort LastModFileTime { get; set; }

        /// <summary>
        /// Gets or sets the last mod file date.
        /// </summary>
        /// <value>The last mod file date.</value>
        public ushort LastModFileDate { get; set; }

        /// <summary>
        /// Gets or sets the CRC32.
        /// </summary>
        /// <value>The CRC32.</value>
        public uint Crc32 { get; set; }

        /// <summary>
        /// Gets or sets the size of the compressed.
        /// </summary>
        /// <value>The size of the compressed.</value>
        public uint CompressedSize { get; set; }

        /// <summary>
        /// Gets or sets the size of the uncompressed.
        /// </summary>
        /// <value>The size of the uncompressed.</value>
        public uint UncompressedSize { get; set; }

        /// <summary>
        /// Gets or sets the length of the file name.
        /// </summary>
        /// <value>The length of the file name.</value>
        public ushort FileNameLength { get; set; }

        /// <summary>
        /// Gets or sets the length of the extra field.
        /// </summary>
        /// <value>The length of the extra field.</value>
        public ushort ExtraFieldLength { get; set; }

        /// <summary>
        /// Gets or sets the length of the file comment.
        /// </summary>
        /// <value>The length of the file comment.</value>
        public ushort FileCommentLength { get; set; }

        /// <summary>
        /// Gets or sets the number of the disk on which the file starts.
        /// </summary>
        /// <value>The disk number start.</value>
        public ushort DiskNumberStart { get; set; }

        /// <summary>
        /// Gets or sets the internal file attributes.
        /// </summary>
        /// <value>The internal file attributes.</value>
        public ushort InternalFileAttributes { get; set; }

        /// <summary>
        /// Gets or sets the external file attributes.
        /// </summary>
        /// <value>The external file attributes.</value>
        public uint ExternalFileAttributes { get; set; }

        /// <summary>
        /// Gets or sets the offset of the local file header from the start of the archive.
        /// </summary>
        /// <value>The relative offset of the local header.</value>
        public uint RelativeOffsetOfLocalHeader { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the extra field.
        /// </summary>
        /// <value>The extra field.</value>
        public byte[] ExtraField { get; set; }

        /// <summary>
        /// Gets or sets the file comment.
        /// </summary>
        /// <value>The file comment.</value>
        public string FileComment { get; set; }


        /// <summary>
        /// Converts byte stream to central directory file header structure
        /// </summary>
        /// <param name="br">Binary reader</param>
        /// <returns>Length of the structure</returns>
        public long Read(BinaryReader br)
        {
            // The caller must have read the 4-byte signature already, since this starts at the
            // version made by field. The fixed part read here is therefore 42 bytes, not 46.
            long initialPos = br.BaseStream.Position;

            //Version made by
            this.VersionMadeBy = br.ReadUInt16();

            //Version needed
            this.VersionNeededToExtract = br.ReadUInt16();

            //General bit flags
            this.GeneralPurposeBitFlag = br.ReadUInt16();

            //Compression method
            this.CompressionMethod = br.ReadUInt16();

            //Last modified time
            this.LastModFileTime = br.ReadUInt16();

            //Last modified date
            this.LastModFileDate = br.ReadUInt16();

            //CRC 32
            this.Crc32 = br.ReadUInt32();

            //Compressed file size
            this.CompressedSize = br.ReadUInt32();

            //Uncompressed file size
            this.UncompressedSize = br.ReadUInt32();

            //File name length
            this.FileNameLength = br.ReadUInt16();

            //Extra field length
            this.ExtraFieldLength = br.ReadUInt16();

            //File comment length
            this.FileCommentLength = br.ReadUInt16();

            //Disk number start
            this.DiskNumberStart = br.ReadUInt16();

            //Internal file attributes
            this.InternalFileAttributes = br.ReadUInt16();

            //External file attributes
            this.ExternalFileAttributes = br.ReadUInt32();

            //Offset of the local header
            this.RelativeOffsetOfLocalHeader = br.ReadUInt32();

            //Store file name
            if (this.FileNameLength > 0)
            {
                // Read as bytes so that exactly FileNameLength bytes are consumed and the next
                // record stays in place. UTF-8 gives the same text as the old DOS code page for
                // plain ASCII names.
                this.FileName = Encoding.UTF8.GetString(br.ReadBytes(this.FileNameLength));
            }

            //Store extra field
            if (this.ExtraFieldLength > 0)
            {
                this.ExtraField = br.ReadBytes(this.ExtraFieldLength);
            }

            //Store file comment
            if (this.FileCommentLength > 0)
            {
                this.FileComment = Encoding.UTF8.GetString(br.ReadBytes(this.FileCommentLength));
            }

            //Return length of this structure
            return br.BaseStream.Position - initialPos;
        }
    }
}
