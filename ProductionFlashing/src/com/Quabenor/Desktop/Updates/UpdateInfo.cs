using System.Collections.Generic;

namespace com.Quabenor.Desktop.Updates
{
    /// <summary>
    /// Contents of the update.xml file of a bundle, read with the XmlSerializer.
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// Gets or sets the text that describes the bundle.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the groups of files, one for each set of pen types. Stays null when
        /// update.xml has no GroupList element, which the loader takes for an invalid bundle.
        /// </summary>
        public List<UpdateGroup> GroupList { get; set; }
    }
}
