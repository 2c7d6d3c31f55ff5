using System;
using System.IO;
using System.Text;

namespace com.Quabenor.Desktop.Utilities.Zip
{
    /// <summary>
    /// Class that implements the local file header, store this header and data for each file.
    /// </summary>
    public class LSZipLocalFileHeader
    {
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
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName { get; set; }

        /// <summary>
        /// Gets the extra field
        /// </summary>
        public byte[] ExtraField;

        /// <summary>
        /// Determines whether the entry is not encrypted or not.
        /// </summary>
        /// <value><c>true</c> if encrypted; otherwise, <c>false</c>.</value>
        public bool Encrypted
        {
            // Bit 0 of the general purpose flag marks an encrypted entry.
            get { return ((GeneralPurposeBitFlag & 0x0001) == 0x0001); }
        }

        /// <summary>
        /// Determines whether its compression method is not supported.
        /// /// </summary>
        /// <value>
        /// 	<c>true</c> if [unsupported compression method]; otherwise, <c>false</c>.
        /// </value>
        public bool UnsupportedCompressionMethod
        {
            // Only method 0, stored, and method 8, deflate, are treated as supported.
            get { return (CompressionMethod != 0 && CompressionMethod != 8); }
        }

        /// <summary>
        /// Determines whether the data is compressed or not.
        /// </summary>
        /// <value><c>true</c> if compressed; otherwise, <c>false</c>.</value>
        public bool Compressed
        {
            // This tests bit 3 of the method value, not equality with 8, so any method with that
            // bit set counts as compressed.
            get { return ((CompressionMethod & 8) == 8); }
        }

        /// <summary>
        /// Gets the size of the structure.
        /// </summary>
        /// <value>The size of the structure.</value>
        public int StructureSize
        {
            // 30 is the fixed header length including the 4-byte signature. For example, a 10-char
            // name with no extra field gives 40.
            get { return 30 + FileNameLength + ExtraFieldLength; }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="LSZipLocalFileHeader"/> class.
        /// </summary>
        public LSZipLocalFileHeader()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LSZipLocalFileHeader"/> class.
        /// </summary>
        /// <param name="cdsh">The central directory structure header.</param>
        public LSZipLocalFileHeader(LSZipCentralDirectoryStructureHeader cdsh)
        {
            this.VersionNeededToExtract = cdsh.VersionNeededToExtract;
            this.GeneralPurposeBitFlag = cdsh.GeneralPurposeBitFlag;
            this.CompressionMethod = cdsh.CompressionMethod;
            this.LastModFileTime = cdsh.LastModFileTime;
            this.LastModFileDate = cdsh.LastModFileDate;
            this.Crc32 = cdsh.Crc32;
            this.CompressedSize = cdsh.CompressedSize;
            this.UncompressedSize = cdsh.UncompressedSize;
            this.FileNameLength = cdsh.FileNameLength;
            this.ExtraFieldLength = cdsh.ExtraFieldLength;
            this.FileName = cdsh.FileName;
            this.ExtraField = cdsh.ExtraField;
        }

        /// <summary>
        /// Converts byte stream to local file header structure
        /// </summary>
        /// <param name="br">Binary reader</param>
        /// <returns>Length of the structure</returns>
        public long Read(BinaryReader br)
        {
            // The caller must have read the 4-byte signature already, since this starts at the
            // version field. The returned length therefore comes out 4 less than StructureSize.
            long initialPos = br.BaseStream.Position;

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

            //Store file name
            if (this.FileNameLength > 0)
            {
                // FileNameLength counts bytes, so exactly that many are read and decoded as UTF-8,
                // as the central directory header does.
                this.FileName = Encoding.UTF8.GetString(br.ReadBytes(this.FileNameLength));
            }

            //Store extra field
            if (this.ExtraFieldLength > 0)
            {
                this.ExtraField = br.ReadBytes(this.ExtraFieldLength);
            }

            //Return length of this structure
            return br.BaseStream.Position - initialPos;
        }

        /// <summary>
        /// Converts local file header structure into a byte stream
        /// </summary>
        /// <param name="bw">Binary writer</param>
        internal void Write(BinaryWriter bw)
        {
            //1, 2, 3, 4
            bw.Write(LSZipConstants.LocalFileHeaderSignature);

            //5, 6
            bw.Write(this.VersionNeededToExtract);

            //7, 8
            bw.Write(this.GeneralPurposeBitFlag);

            //9, 10
            bw.Write(this.CompressionMethod);

            //11, 12
            bw.Write(this.LastModFileTime);

            //13, 14
            bw.Write(this.LastModFileDate);

            //15, 16, 17, 18
            bw.Write(this.Crc32);

            //19, 20, 21, 22
            bw.Write(this.CompressedSize);

            //23, 24, 25, 26
            bw.Write(this.UncompressedSize);

            //27, 28
            bw.Write(this.FileNameLength);

            //29, 30
            bw.Write(this.ExtraFieldLength);

            //31, ..., n + 30
            if (this.FileNameLength > 0)
            {
                // Writes exactly FileNameLength bytes of the UTF-8 name. If FileName encodes to
                // fewer bytes than that, Write throws.
                byte[] nameBytes = Encoding.UTF8.GetBytes(this.FileName);
                bw.Write(nameBytes, 0, this.FileNameLength);
            }

            //31 + n, ..., n + m + 30
            if (this.ExtraFieldLength > 0)
            {
                bw.Write(this.ExtraField, 0, this.ExtraFieldLength);
            }

        }
    }
}
