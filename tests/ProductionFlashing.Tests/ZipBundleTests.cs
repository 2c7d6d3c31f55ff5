/*
 * Checks the zip-based readers against archives built in a per-test temp folder. UpdateBundle must
 * read update.xml, extract a group's stored and deflated firmware and honour the abort flag.
 * ReadAppInfo must read jar and afd manifests, LSZipFile must handle a non-zip, a missing entry
 * and a bad CRC, and a local file header must survive a round trip with a non-ASCII name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using com.Quabenor.Desktop.Updates;
using com.Quabenor.Desktop.Utilities.Zip;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class ZipBundleTests : IDisposable
    {
        /// <summary>
        /// One group, folder "files", for pen type 1, listing two firmware files, Files/a.dfu and
        /// Files/b.dfu.
        /// </summary>
        private const string UpdateXml =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
            "<UpdateInfo>\n" +
            "  <Description>Factory bundle 1.2</Description>\n" +
            "  <GroupList>\n" +
            "    <UpdateGroup>\n" +
            "      <Folder>files</Folder>\n" +
            "      <PenTypeList><int>1</int></PenTypeList>\n" +
            "      <FileList>\n" +
            "        <UpdateFile><FileName>Files/a.dfu</FileName><FileType>Firmware</FileType></UpdateFile>\n" +
            "        <UpdateFile><FileName>Files/b.dfu</FileName><FileType>Firmware</FileType></UpdateFile>\n" +
            "      </FileList>\n" +
            "    </UpdateGroup>\n" +
            "  </GroupList>\n" +
            "</UpdateInfo>\n";

        private const string Manifest = "Manifest-Version: 1.0\r\nPenlet-Version: 1.2\r\nPenlet-Class: com.example.App\r\n";

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own random folder,
        /// removed in Dispose.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ZipBundleTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void UpdateBundle_ReadsUpdateInfoAndExtractsFirmwareFiles()
        {
            string bundlePath = MakeZip("factory.bnd",
                ("update.xml", UpdateXml), ("Files/b.dfu", new string('b', 4000)));
            // ZipArchive deflates every entry that has data, so the zip tool adds a stored one.
            Directory.CreateDirectory(Path.Combine(_dir, "Files"));
            File.WriteAllText(Path.Combine(_dir, "Files", "a.dfu"), "firmware-a");
            // Runs the zip command line tool to add Files/a.dfu stored (-0) to the same archive;
            // the test needs that tool on the PATH.
            using (Process zip = Process.Start(new ProcessStartInfo("zip", "-q -0 factory.bnd Files/a.dfu") { WorkingDirectory = _dir, UseShellExecute = false }))
            {
                zip.WaitForExit();
                Assert.Equal(0, zip.ExitCode);
            }

            UpdateBundle bundle = new UpdateBundle(bundlePath);
            Assert.True(bundle.Read());
            UpdateInfo info = bundle.GetUpdateInfo();
            Assert.Equal("Factory bundle 1.2", info.Description);
            UpdateGroup group = Assert.Single(info.GroupList);
            Assert.Equal(new List<int> { 1 }, group.PenTypeList);
            Assert.All(group.FileList, file => Assert.Equal(UpdateFile.FileTypes.Firmware, file.FileType));

            string destFolder = Path.Combine(_dir, "out");
            bool abort = false;
            // Extracts by folder name; update.xml is expected extracted too, and a.dfu and b.dfu
            // come back with their text under their listed paths.
            bundle.ExtractFiles(new List<string> { group.Folder }, destFolder, ref abort);
            Assert.True(File.Exists(Path.Combine(destFolder, "update.xml")));
            Assert.Equal("firmware-a", File.ReadAllText(Path.Combine(destFolder, group.FileList[0].FileName)));
            Assert.Equal(new string('b', 4000), File.ReadAllText(Path.Combine(destFolder, group.FileList[1].FileName)));

            // A raised abort flag stops the firmware loop before its first file.
            string abortedFolder = Path.Combine(_dir, "aborted");
            abort = true;
            bundle.ExtractFiles(new List<string> { group.Folder }, abortedFolder, ref abort);
            Assert.False(Directory.Exists(Path.Combine(abortedFolder, "Files")));
        }

        [Fact]
        public void ReadAppInfo_ReadsJarAndAfdPackages()
        {
            // A jar's manifest ends its main section with a blank line, and its entry sections repeat keys.
            var jar = FlashingUtil.ReadAppInfo(MakeZip("app.jar",
                ("META-INF/MANIFEST.MF", Manifest + "\r\nName: a.class\r\nSHA1-Digest: x\r\n\r\nName: b.class\r\nSHA1-Digest: y\r\n\r\n")));
            // Version and Guid come from Penlet-Version and Penlet-Class of the main section; the
            // later Name sections must not override them.
            Assert.Equal("1.2", jar.Version);
            Assert.Equal("com.example.App", jar.Guid);

            // For an afd, the version is taken from the AFD part of Penlet-Version, 4.5 in "1.2
            // AFD: 4.5", and the guid from the guid line in main.info.
            var afd = FlashingUtil.ReadAppInfo(MakeZip("app.afd",
                ("META-INF/MANIFEST.MF", Manifest.Replace("1.2", "1.2 AFD: 4.5")), ("main.info", "guid: {5A1F3C2E-0B7D-4E59-9C61-2F8A4D0E7B13}\r\n")));
            Assert.Equal("4.5", afd.Version);
            Assert.Equal("{5A1F3C2E-0B7D-4E59-9C61-2F8A4D0E7B13}", afd.Guid);
        }

        [Fact]
        public void LSZipFile_ReportsUnreadableArchiveMissingEntryAndBadCrc()
        {
            string notZipPath = Path.Combine(_dir, "notzip.bnd");
            File.WriteAllText(notZipPath, "plain text, no archive");
            // A plain text file is reported by Read returning false, not by an exception.
            Assert.False(new LSZipFile().Read(notZipPath));

            string zipPath = MakeZip("data.zip", ("a.dfu", "firmware-a"));
            LSZipFile zip = new LSZipFile();
            Assert.True(zip.Read(zipPath));
            MemoryStream missing = new MemoryStream();
            // Asking for an absent entry writes nothing to the stream.
            zip.ExtractItem("missing.dfu", missing);
            Assert.Equal(0, missing.Length);

            // Flip a bit of the CRC in the entry's central directory header (16 bytes past its
            // signature), so the data no longer matches it whatever the compression method.
            byte[] bytes = File.ReadAllBytes(zipPath);
            // ASCII decoding gives one character per byte, so the index of the first central
            // directory signature is a byte offset; the low bit of the CRC's first byte is
            // flipped, Read still succeeds, and the mismatch shows only on extract.
            bytes[Encoding.ASCII.GetString(bytes).IndexOf("PK\u0001\u0002", StringComparison.Ordinal) + 16] ^= 0x01;
            File.WriteAllBytes(zipPath, bytes);
            Assert.True(zip.Read(zipPath));
            Assert.Throws<InvalidCrcException>(() => zip.ExtractItem("a.dfu", new MemoryStream()));
        }

        [Fact]
        public void LSZipLocalFileHeader_WritesAndReadsANonAsciiNameByItsByteLength()
        {
            LSZipLocalFileHeader header = new LSZipLocalFileHeader();
            header.FileName = "Files/\u00e9t\u00e9.dfu";
            // The length is the UTF-8 byte count, 15 for this 13-character name, since each é
            // takes two bytes.
            header.FileNameLength = (ushort)Encoding.UTF8.GetByteCount(header.FileName);
            header.ExtraField = new byte[] { 1, 2, 3, 4 };
            header.ExtraFieldLength = 4;
            MemoryStream stream = new MemoryStream();
            Helpers.Call(header, "Write", new BinaryWriter(stream));
            // StructureSize is expected to equal the bytes written, so it counts the name and the
            // extra field.
            Assert.Equal(header.StructureSize, stream.Length);

            // Read starts after the 4-byte signature and returns the bytes it consumed,
            // StructureSize minus those 4.
            stream.Position = 4;
            LSZipLocalFileHeader read = new LSZipLocalFileHeader();
            Assert.Equal(header.StructureSize - 4, read.Read(new BinaryReader(stream)));
            Assert.Equal(header.FileName, read.FileName);
            Assert.Equal(header.ExtraField, read.ExtraField);
        }

        /// <summary>
        /// Writes each (name, text) pair as an entry of a new zip in the test folder and returns
        /// its path; the archive is closed before returning, so the file is complete.
        /// </summary>
        private string MakeZip(string fileName, params (string Name, string Text)[] entries)
        {
            string path = Path.Combine(_dir, fileName);
            using (ZipArchive archive = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                foreach ((string name, string text) in entries)
                {
                    using (StreamWriter writer = new StreamWriter(archive.CreateEntry(name).Open()))
                    {
                        writer.Write(text);
                    }
                }
            }
            return path;
        }
    }
}
