using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using com.Quabenor.Desktop.Utilities.Zip;

namespace com.Quabenor.Desktop.Updates
{
    /// Represents an FW output for the QuabeNor desktop sw
    public class UpdateBundle
    {
        #region Constructors

        /// <summary>
        /// Constructor that create an instance of a firmware update bundle
        /// and prepares it for extracting from the zipfile.  Prior to using
        /// GetUpdateInfo or ExtractFiles, call Read to prepare it structurally
        /// </summary>
        /// <param name="zipFilePath"></param>

        public UpdateBundle(String zipFilePath)
        {
            this._zipFilePath = zipFilePath;
        }

        #endregion

        public bool Read()
        {
            _zipFile = new LSZipFile();
            return _zipFile.Read(this._zipFilePath);
        }

        public bool DoesBundleContainBOM()
        {
            if (_zipFile == null)
            {
                // Unlike the other readers, this check never reads the bundle itself; Read must
                // have been called first.
                throw new NotSupportedException("Must Read bundle before checking if DRM valid");
            }

            List<LSZipFileItem> fileList = _zipFile.GetFileItems();

            foreach (LSZipFileItem item in fileList)
            {
                // The comparison ignores case, so "bom.xml" and "Bom.xml" both count.
                if (item.FileName.ToUpper().Equals("BOM.XML"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads a given bundle for the update info file.
        /// </summary>
        /// <returns></returns>

        public UpdateInfo GetUpdateInfo()
        {
            // If we haven't been read yet, first read it.

            if (_zipFile == null && !Read())
            {
                return null;
            }

            // Find the update.xml file and extract that only.

            MemoryStream memoryStream = new MemoryStream();
            // The item name is lowercase "update.xml" while the BOM lookups use "Bom.xml"; an
            // entry absent from the archive leaves the stream empty.
            _zipFile.ExtractItem(_updateFile, memoryStream);

            // Reset the memory stream so we can serialize it into the UpdateInfo structure.

            memoryStream.Position = 0;
            XmlSerializer serializer = new XmlSerializer(typeof(UpdateInfo));

            //  Note:  We use an empty catch here for backwards compatibility as
            //  previously released update bundles were created and compressed
            //  without the ZIP64 end of central directory locator, which is
            //  now required.  This exception results in the zero length stream.

            try
            {
                // Any deserialization failure, including an empty stream, is turned into a null
                // result rather than an exception.
                return (UpdateInfo)serializer.Deserialize(memoryStream);
            }
            catch
            {
                return null;
            }
        }

        public void ExtractBOM(String destFolder)
        {
            // If we haven't been read yet, first read it.

            if (_zipFile == null && !Read())
            {
                throw new InvalidZipFileFormatException("Cannot read bundle " + _zipFilePath);
            }

            // Extracted by exact name "Bom.xml"; the presence check ignores case but this call
            // passes that spelling only.
            _zipFile.ExtractItem("Bom.xml", destFolder, false);
        }

        public void ExtractFiles(List<string> subFolders, String destFolder, ref bool abort)
        {
            // If we haven't been read yet, first read it.

            if (_zipFile == null && !Read())
            {
                throw new InvalidZipFileFormatException("Cannot read bundle " + _zipFilePath);
            }

            // The BOM and update description go first, before the firmware images, so they are
            // written even if the abort flag stops the image loop.
            _zipFile.ExtractItem("Bom.xml", destFolder, false);
            _zipFile.ExtractItem(_updateFile, destFolder, false);
            foreach( string subFolder in subFolders)
                _zipFile.ExtractItem(subFolder, destFolder, false, ".DFU", ref abort);
        }

        /// <summary>
        /// Gets the update information from a firmware bundle.
        /// </summary>
        /// <param name="zipfile"></param>
        /// <returns></returns>

        public static UpdateInfo GetUpdateInfo(string zipfile)
        {
            // Each call builds a fresh bundle, so the archive is read again every time.
            UpdateBundle bundle = new UpdateBundle(zipfile);
            return bundle.GetUpdateInfo();
        }

        /// <summary>
        /// Convenience method to extract files from the bundle.
        /// </summary>
        /// <param name="zipfile"></param>
        /// <param name="destFolder"></param>
        /// <param name="abort"></param>

        public static void ExtractFiles(string zipfile, String destFolder, ref bool abort)
        {
            UpdateBundle bundle = new UpdateBundle(zipfile);
            List<string> subFolders = new List<string>();
            // Only the "files" folder is searched for firmware images.
            subFolders.Add(_fileFolderInZip);
            bundle.ExtractFiles(subFolders,destFolder, ref abort);
        }

        #region Constants

        private const String _updateFile = "update.xml";
        private const String _fileFolderInZip = "files";

        #endregion

        #region Instance variables

        // Pointer to the file handle containing the bundle.
        private LSZipFile _zipFile = null;
        // Zip file for this bundle
        String _zipFilePath = null;

        #endregion
    }
}
