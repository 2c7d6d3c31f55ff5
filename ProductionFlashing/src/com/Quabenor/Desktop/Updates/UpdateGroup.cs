using System.Collections.Generic;

namespace com.Quabenor.Desktop.Updates
{
    /// <summary>
    /// Files of a bundle meant for the same pen types.
    /// </summary>
    public class UpdateGroup
    {
        /// <summary>
        /// Gets or sets the folder of the bundle that holds the group's files, such as "Files".
        /// </summary>
        public string Folder { get; set; }

        /// <summary>
        /// Gets or sets the pen types, as PenType values, that the group is for. Empty rather than
        /// null when update.xml leaves it out, since the loader walks it without a check.
        /// </summary>
        public List<int> PenTypeList { get; set; } = new List<int>();

        /// <summary>
        /// Gets or sets the files of the group. Empty rather than null when update.xml leaves it
        /// out, since the loader walks it without a check.
        /// </summary>
        public List<UpdateFile> FileList { get; set; } = new List<UpdateFile>();
    }
}
