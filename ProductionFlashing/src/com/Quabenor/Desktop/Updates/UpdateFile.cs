namespace com.Quabenor.Desktop.Updates
{
    /// <summary>
    /// One file of an update group.
    /// </summary>
    public class UpdateFile
    {
        /// <summary>
        /// Kinds of file a bundle carries.
        /// </summary>
        public enum FileTypes
        {
            /// <summary>
            /// First, so that a file whose type update.xml leaves out is not taken for firmware.
            /// </summary>
            Other,
            Firmware,
            App
        }

        /// <summary>
        /// Gets or sets the path of the file inside the bundle, such as "Files/pulse.dfu".
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the kind of the file.
        /// </summary>
        public FileTypes FileType { get; set; }
    }
}
