using Quabenor.DesktopSDK.PenComm.Interop;
using System.IO;

namespace ProductionFlashing
{
    /// <summary>
    ///     PenResourceInfo - represents all the resources needed to configure a particular pen.
    /// </summary>
    public class PenResourceInfo
    {
        private PenAPI.PenTypeTypes penType;
        private string shortName = "";
        private string fullName = "";
        private string firmwareFile = "";
        private string appFolder = "";
        private Require_Type fwRequire;
        private bool firmwareReady;
        private FwInfo firmwareInfo = new FwInfo();
        private bool allowInstallFirmware = true;
        private bool allowInstallApps = true;
        private bool allowMasterReset = true;
        private bool enable = true;

       
        /// <summary>
        /// The firmware file is stored without verification, so FirmwareReady stays false until
        /// FirmwareFile is assigned through its property.
        /// </summary>
        public PenResourceInfo(PenAPI.PenTypeTypes penType, string fullName, string shortName, string firmwareFile, string appFolder,
            Require_Type require, bool installFw, bool installApps, bool masterReset)
        {
            this.penType = penType;
            this.fullName = fullName;
            this.shortName = shortName;
            this.firmwareFile = firmwareFile;
            this.appFolder = appFolder;
            this.fwRequire = require;
            this.allowInstallFirmware = installFw;
            this.allowInstallApps = installApps;
            this.allowMasterReset = masterReset;
        }


        /// <summary>
        /// Copies settings only. Enable stays true, because CopyFrom never copies it; FirmwareReady
        /// and FirmwareInfo are read from the copied firmware file.
        /// </summary>
        public PenResourceInfo(PenResourceInfo penResourceInfo)
        {
            CopyFrom(penResourceInfo);
        }

        /// <summary>
        ///     Make a copy of this instance from the given PenResourceInfo
        /// </summary>
        public void CopyFrom(PenResourceInfo penResourceInfo)
        {
            this.penType = penResourceInfo.penType;
            this.fullName = penResourceInfo.fullName;
            this.shortName = penResourceInfo.shortName;
            // Through the property, so FirmwareReady and FirmwareInfo follow the new file.
            this.FirmwareFile = penResourceInfo.firmwareFile;
            this.appFolder = penResourceInfo.appFolder;
            this.fwRequire = penResourceInfo.fwRequire;
            this.allowInstallFirmware = penResourceInfo.allowInstallFirmware;
            this.allowInstallApps = penResourceInfo.allowInstallApps;
            this.allowMasterReset = penResourceInfo.allowMasterReset;
        }

        public PenAPI.PenTypeTypes PenType
        {
            get { return this.penType; }
            set { this.penType = value; }
        }

        public string ShortName
        {
            get { return this.shortName; }
            set { this.shortName = value; }
        }

        public string FullName
        {
            get { return this.fullName; }
            set { this.fullName = value; }
        }

        public string FirmwareFile
        {
            get { return this.firmwareFile; }
            // Whenever assigning the firmware file, figure out it's firmware info as well
            set
            {
                this.firmwareFile = value;
                this.VerifyFw();
            }
        }

        public string AppFolder
        {
            get { return this.appFolder; }
            set { this.appFolder = value; }
        }

        public Require_Type FwRequire
        {
            get { return this.fwRequire; }
            set { this.fwRequire = value; }
        }

        /// <summary>
        ///     Returns true if firmware file exists and its version could be read
        /// </summary>
        public bool FirmwareReady
        {
            get { return this.firmwareReady; }
            set { this.firmwareReady = value; }
        }

        /// <summary>
        ///     Returns the FwInfo corresponding to the firmware file
        /// </summary>
        public FwInfo FirmwareInfo
        {
            get { return this.firmwareInfo; }
            set
            {
                this.firmwareInfo = value;
            }
        }

        public bool AllowInstallFirmware
        {
            get { return this.allowInstallFirmware; }
            set { this.allowInstallFirmware = value; }
        }

        public bool AllowInstallApps
        {
            get { return this.allowInstallApps; }
            set { this.allowInstallApps = value; }
        }

        public bool AllowMasterReset
        {
            get { return this.allowMasterReset; }
            set { this.allowMasterReset = value; }
        }

        public bool Enable
        {
            get { return this.enable; }
            set { this.enable = value; }
        }

        /// <summary>
        /// Sets FirmwareReady only when the file exists and a non-empty build version is read from
        /// it. A file that exists but yields no version leaves FirmwareReady false and keeps
        /// whatever FirmwareInfo held from an earlier file.
        /// </summary>
        private void VerifyFw()
        {
            // Check if the fw file exits, and what version it is
            firmwareReady = false;
            if (!string.IsNullOrEmpty(firmwareFile) && File.Exists(firmwareFile))
            {
                string buildDate = "";
                string buildBranch = "";
                string buildVersion = "";
                string buildNumber = "";

                // Fields the helper leaves untouched stay as empty strings, so an empty
                // buildVersion means the version could not be read.
                DFUVersionHelper.GetDFUVersionInfo(firmwareFile, ref buildVersion, ref buildNumber,
                    ref buildDate, ref buildBranch);

                if (!string.IsNullOrEmpty(buildVersion))
                {
                    this.FirmwareReady = true;
                    this.FirmwareInfo.BuildVersion = buildVersion;
                    this.FirmwareInfo.BuildDate = buildDate;
                    this.FirmwareInfo.BuildBranch = buildBranch;
                    this.FirmwareInfo.BuildNumber = buildNumber;
                }
            }
            else
            {
                // reset the firmware info
                this.FirmwareInfo.BuildVersion = this.FirmwareInfo.BuildDate = this.FirmwareInfo.BuildBranch = this.FirmwareInfo.BuildNumber = "";
            }
        }



        /// <summary>
        ///     Returns true if all resources needed for production flashing is ready
        ///     based on install settings
        /// </summary>
        public bool IsReady()
        {
            return ((!allowInstallFirmware || firmwareReady) &&
                   (!allowInstallApps || (!string.IsNullOrEmpty(appFolder) && Directory.Exists(appFolder))));
        }
    }   // end PenResourceInfo
}
