/*
 * Exposes one ZIP entry's metadata as read-only properties that forward to the central directory
 * structure header given to the constructor. Nothing is cached: each getter reads the header when
 * it is called, so the item shows the header's current state. Only Compressed works something out;
 * the rest pass a field straight through.
 */
namespace com.Quabenor.Desktop.Utilities.Zip
{
    /// <summary>
    /// This class should be created by the factory, and you shouldn't create this item by yourself.
    /// </summary>
    public class LSZipFileItem
    {
        private LSZipCentralDirectoryStructureHeader _cdsh;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cdsh">The reference to the central directory structure header.</param>
        public LSZipFileItem(LSZipCentralDirectoryStructureHeader cdsh)
        {
            // Null is not rejected here; with a null header every property throws
            // NullReferenceException when read.
            _cdsh = cdsh;
        }

        /// <summary>
        /// Time and date come back as the raw 16-bit packed words, not decoded.
        /// </summary>
        public ushort LastModFileTime
        {
            get
            {
                return _cdsh.LastModFileTime;
            }
        }

        public ushort LastModFileDate
        {
            get
            {
                return _cdsh.LastModFileDate;
            }
        }

        public uint CompressedSize
        {
            get
            {
                return _cdsh.CompressedSize;
            }
        }

        public uint UncompressedSize
        {
            get
            {
                return _cdsh.UncompressedSize;
            }
        }

        public string FileName
        {
            get
            {
                return _cdsh.FileName;
            }
        }

        public byte[] ExtraField
        {
            get
            {
                return _cdsh.ExtraField;
            }
        }

        public string FileComment
        {
            get
            {
                return _cdsh.FileComment;
            }
        }

        public bool Compressed
        {
            get
            {
                // Tests only bit 3 of the method code: stored (0) gives 0 & 8 = 0, so false;
                // deflate (8) gives 8, so true.
                return (_cdsh.CompressionMethod & 8) == 8;
            }
        }
    }
}
