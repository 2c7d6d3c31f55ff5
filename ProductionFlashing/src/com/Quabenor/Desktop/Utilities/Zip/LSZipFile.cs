using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace com.Quabenor.Desktop.Utilities.Zip
{
    /// <summary>
    /// Reads a zip archive: Read loads its central directory, and ExtractItem then copies entries
    /// out of the file, which is opened again for each entry.
    /// </summary>
    public class LSZipFile
    {
        /// <summary>
        /// Fixed size of the end of central directory record, signature included, without comment.
        /// </summary>
        private const int EndOfCentralDirectorySize = 22;

        /// <summary>
        /// Path of the archive given to Read.
        /// </summary>
        private string _zipFilePath;

        /// <summary>
        /// One header for each entry, in the order of the central directory. Empty until Read
        /// succeeds, so extracting from an unread archive finds nothing.
        /// </summary>
        private List<LSZipCentralDirectoryStructureHeader> _headers = new List<LSZipCentralDirectoryStructureHeader>();

        /// <summary>
        /// Table for the CRC-32 of the zip format (reversed polynomial 0xEDB88320).
        /// </summary>
        private static readonly uint[] _crcTable = CreateCrcTable();

        /// <summary>
        /// Reads the central directory of an archive.
        /// </summary>
        /// <param name="path">The path of the archive.</param>
        /// <returns><c>false</c> if the file can't be opened or is not a zip archive.</returns>
        public bool Read(string path)
        {
            _zipFilePath = path;
            _headers.Clear();
            try
            {
                using (FileStream fs = File.OpenRead(path))
                using (BinaryReader br = new BinaryReader(fs))
                {
                    // Place the reader after the signature, where the record's Read starts.
                    fs.Position = FindEndOfCentralDirectory(br) + 4;
                    LSZipEndOfCentralDirectoryRecord endRecord = new LSZipEndOfCentralDirectoryRecord();
                    endRecord.Read(br);

                    fs.Position = endRecord.OffsetOfStartOfCentralDirectory;
                    for (int i = 0; i < endRecord.TotalNumberOfEntries; i++)
                    {
                        if (br.ReadUInt32() != LSZipConstants.CentralDirectoryStructure_FileHeaderSignature)
                        {
                            throw new InvalidZipFileFormatException("Central directory file header expected");
                        }
                        LSZipCentralDirectoryStructureHeader cdsh = new LSZipCentralDirectoryStructureHeader();
                        cdsh.Read(br);
                        _headers.Add(cdsh);
                    }
                }
                return true;
            }
            catch (Exception x) when (x is LSZipException || x is IOException || x is UnauthorizedAccessException)
            {
                // A half read directory is dropped, so a failed Read leaves no entries.
                _headers.Clear();
                return false;
            }
        }

        /// <summary>
        /// Gets the entries of the archive.
        /// </summary>
        /// <returns>One item for each entry; empty if the archive was not read.</returns>
        public List<LSZipFileItem> GetFileItems()
        {
            return _headers.ConvertAll(cdsh => new LSZipFileItem(cdsh));
        }

        /// <summary>
        /// Writes one entry, uncompressed, to a stream at its current position. An entry that is
        /// not in the archive writes nothing.
        /// </summary>
        /// <param name="itemName">Full name of the entry in the archive; the case must match.</param>
        /// <param name="outputStream">The stream that receives the data.</param>
        public void ExtractItem(string itemName, Stream outputStream)
        {
            LSZipCentralDirectoryStructureHeader cdsh = FindHeader(itemName);
            if (cdsh != null)
            {
                ExtractEntry(cdsh, outputStream);
            }
        }

        /// <summary>
        /// Extracts one entry to a folder. An entry that is not in the archive writes nothing.
        /// </summary>
        /// <param name="itemName">Full name of the entry in the archive; the case must match.</param>
        /// <param name="destFolder">The folder that receives the file.</param>
        /// <param name="flattenPath">
        /// <c>true</c> to write the file directly in destFolder under its file name only;
        /// <c>false</c> to keep its path inside the archive, creating the subfolders.
        /// </param>
        public void ExtractItem(string itemName, string destFolder, bool flattenPath)
        {
            LSZipCentralDirectoryStructureHeader cdsh = FindHeader(itemName);
            if (cdsh != null)
            {
                ExtractEntryToFolder(cdsh, destFolder, flattenPath);
            }
        }

        /// <summary>
        /// Extracts the entries of a folder of the archive, its subfolders included, that have the
        /// given extension.
        /// </summary>
        /// <param name="folderName">Folder in the archive, such as "files"; the case is ignored.</param>
        /// <param name="destFolder">The folder that receives the files.</param>
        /// <param name="flattenPath">See <see cref="ExtractItem(string, string, bool)"/>.</param>
        /// <param name="extension">Extension of the entries to extract, dot included, such as
        /// ".DFU"; the case is ignored.</param>
        /// <param name="abort">Checked before each entry; extraction stops once it turns true.</param>
        public void ExtractItem(string folderName, string destFolder, bool flattenPath, string extension, ref bool abort)
        {
            // Zip names always use '/', whether or not the folder name ends with one.
            string prefix = folderName.TrimEnd('/', '\\') + "/";
            foreach (LSZipCentralDirectoryStructureHeader cdsh in _headers)
            {
                if (abort)
                {
                    break;
                }
                if (cdsh.FileName != null
                    && cdsh.FileName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(Path.GetExtension(cdsh.FileName), extension, StringComparison.OrdinalIgnoreCase))
                {
                    ExtractEntryToFolder(cdsh, destFolder, flattenPath);
                }
            }
        }

        /// <summary>
        /// Finds the position of the end of central directory record by scanning back from the end
        /// of the file for its signature.
        /// </summary>
        /// <param name="br">Binary reader</param>
        /// <returns>Position of the record's signature</returns>
        private static long FindEndOfCentralDirectory(BinaryReader br)
        {
            // The record ends the file, followed only by its comment of at most 65535 bytes.
            long length = br.BaseStream.Length;
            int tailLength = (int)Math.Min(length, EndOfCentralDirectorySize + ushort.MaxValue);
            br.BaseStream.Position = length - tailLength;
            byte[] tail = br.ReadBytes(tailLength);

            for (int i = tailLength - EndOfCentralDirectorySize; i >= 0; i--)
            {
                if (BitConverter.ToUInt32(tail, i) == LSZipConstants.EndOfCentralDirectoryRecordSignature)
                {
                    return length - tailLength + i;
                }
            }
            throw new InvalidZipFileFormatException("End of central directory record not found");
        }

        /// <summary>
        /// Gets the header of an entry by its exact name, or null.
        /// </summary>
        private LSZipCentralDirectoryStructureHeader FindHeader(string itemName)
        {
            return _headers.Find(cdsh => cdsh.FileName == itemName);
        }

        /// <summary>
        /// Writes an entry to a file below destFolder.
        /// </summary>
        private void ExtractEntryToFolder(LSZipCentralDirectoryStructureHeader cdsh, string destFolder, bool flattenPath)
        {
            string relativePath = flattenPath
                ? Path.GetFileName(cdsh.FileName)
                : cdsh.FileName.Replace('/', Path.DirectorySeparatorChar);
            string destPath = Path.Combine(destFolder, relativePath);

            Directory.CreateDirectory(Path.GetDirectoryName(destPath));
            using (FileStream outputStream = File.Create(destPath))
            {
                ExtractEntry(cdsh, outputStream);
            }
        }

        /// <summary>
        /// Uncompresses an entry into a stream and checks its CRC.
        /// </summary>
        private void ExtractEntry(LSZipCentralDirectoryStructureHeader cdsh, Stream outputStream)
        {
            // Sizes and CRC come from the central directory: the local header can hold zeros
            // for them when the archive was written with data descriptors.
            LSZipLocalFileHeader entry = new LSZipLocalFileHeader(cdsh);
            if (entry.Encrypted || entry.UnsupportedCompressionMethod)
            {
                throw new LSZipException("Encrypted or unsupported entry: " + cdsh.FileName);
            }

            using (FileStream fs = File.OpenRead(_zipFilePath))
            using (BinaryReader br = new BinaryReader(fs))
            {
                fs.Position = cdsh.RelativeOffsetOfLocalHeader;
                if (br.ReadUInt32() != LSZipConstants.LocalFileHeaderSignature)
                {
                    throw new InvalidZipFileFormatException("Local file header expected for " + cdsh.FileName);
                }

                // The local header is read only for its own name and extra field lengths, which
                // may differ from the central ones, to find where the data starts.
                LSZipLocalFileHeader localHeader = new LSZipLocalFileHeader();
                localHeader.Read(br);
                fs.Position = cdsh.RelativeOffsetOfLocalHeader + localHeader.StructureSize;

                using (Stream dataStream = entry.Compressed ? new DeflateStream(fs, CompressionMode.Decompress) : (Stream)fs)
                {
                    byte[] buffer = new byte[81920];
                    long remaining = entry.UncompressedSize;
                    uint crc = 0xFFFFFFFF;
                    while (remaining > 0)
                    {
                        int count = dataStream.Read(buffer, 0, (int)Math.Min(buffer.Length, remaining));
                        if (count == 0)
                        {
                            // Truncated data; the CRC check below fails.
                            break;
                        }
                        crc = UpdateCrc(crc, buffer, count);
                        outputStream.Write(buffer, 0, count);
                        remaining -= count;
                    }

                    if ((crc ^ 0xFFFFFFFF) != entry.Crc32)
                    {
                        throw new InvalidCrcException("CRC mismatch for " + cdsh.FileName);
                    }
                }
            }
        }

        private static uint[] CreateCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = ((c & 1) != 0) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
                }
                table[n] = c;
            }
            return table;
        }

        private static uint UpdateCrc(uint crc, byte[] buffer, int count)
        {
            for (int i = 0; i < count; i++)
            {
                crc = _crcTable[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }
    }
}
