using Quabenor.DesktopSDK.PenComm.Interop;

namespace ProductionFlashing
{
    /// <summary>
    /// Settings for one pen update run: the target pen, which operations are permitted, and the
    /// source files and folders.
    /// </summary>
    public class UpdaterCfg
    {

        #region Properties

        /// <summary>
        /// current pen ID
        /// </summary>
        public ulong PenID { get; set; }

        /// <summary>
        /// What kind of pen are we talking about?
        /// </summary>
        public PenTypeInfo PenType { get; set; }

        /// <summary>
        /// Can the updater install new firmware, as appropriate?
        /// </summary>
        public bool AllowDFU { get; set; }

        /// <summary>
        /// Can the updater perform a master reset (format) of the pen?
        /// </summary>
        public bool AllowMasterReset { get; set; }

        /// <summary>
        /// Can the updater install application bundles onto the pen?
        /// </summary>
        public bool AllowInstallApps { get; set; }

        /// <summary>
        /// force installation of new firmware & apps.
        /// dangerous !!
        /// </summary>
        public bool ForceInstall { get; set; }

        /// <summary>
        /// Folder where application bundles are stored.
        /// </summary>
        public string AppFolder { get; set; }

        /// <summary>
        /// Folder where the common set of application bundles are stored.
        /// </summary>
        public string CommonAppFolder { get; set; }

        /// <summary>
        /// Target firmware version.
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Firmware file dfu to be updated 
        /// </summary>
        public string FirmwareFile { get; set; }

        /// <summary>
        /// Bundle file to be updated
        /// </summary>
        public string BundleFile { get; set; }


        #endregion
    }
}
