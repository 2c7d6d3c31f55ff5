// TEMPORARY build placeholders, replaced by the real zip reader and bundle model.
using System.Collections.Generic;
using System.IO;
namespace com.Quabenor.Desktop.Utilities.Zip
{
    public class LSZipCentralDirectoryStructureHeader
    {
        public ushort VersionMadeBy, VersionNeededToExtract, GeneralPurposeBitFlag, CompressionMethod, LastModFileTime, LastModFileDate, FileNameLength, ExtraFieldLength, FileCommentLength;
        public uint Crc32, CompressedSize, UncompressedSize, RelativeOffsetOfLocalHeader;
        public string FileName, FileComment;
        public byte[] ExtraField;
    }
    public class LSZipFile
    {
        public bool Read(string path) { return false; }
        public List<LSZipFileItem> GetFileItems() { return null; }
        public void ExtractItem(string name, Stream s) { }
        public void ExtractItem(string name, string destFolder, bool b) { }
        public void ExtractItem(string name, string destFolder, bool b, string ext, ref bool abort) { }
    }
}
namespace com.Quabenor.Desktop.Updates
{
    public class UpdateInfo { public string Description; public List<UpdateGroup> GroupList; }
    public class UpdateGroup { public string Folder; public List<int> PenTypeList; public List<UpdateFile> FileList; }
    public class UpdateFile { public enum FileTypes { Firmware } public string FileName; public FileTypes FileType; }
}
