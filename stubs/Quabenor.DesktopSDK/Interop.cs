// Stand-in for the pen maker's desktop SDK (PenComm.Interop): pen operations by handle on pen folders, see README.
using System;
using System.IO;
using System.Threading;
using Quabenor.DesktopSDK.PenComm;

namespace Quabenor.DesktopSDK.PenComm.Interop
{
    public static class PenAPI
    {
        public enum PenStateTypes { PenStateUnknown, PenStateConnected, PenStateUndocked }

        public enum PenTypeTypes
        {
            PEN_TYPE_UNKNOWN = 0,
            PEN_TYPE_PULSE = 1,
            PEN_TYPE_CHAMELEON = 2,
            PEN_TYPE_BEETLE = 3,
            PEN_TYPE_ROACH = 4,
            PEN_TYPE_VECTOR = 5
        }

        /// <summary>
        /// Connected in normal mode, Undocked in dfu mode, Unknown when the folder or pen.txt is gone.
        /// </summary>
        public static PenStateTypes GetPenState(PenHandle penHandle)
        {
            string mode = PenFolder.Mode(penHandle);
            if (mode == "normal")
                return PenStateTypes.PenStateConnected;
            if (mode == "dfu")
                return PenStateTypes.PenStateUndocked;
            return PenStateTypes.PenStateUnknown;
        }

        /// <summary>
        /// Returns at once; the pen "reboots" into dfu mode about a second later.
        /// </summary>
        public static void EnterDfuMode(PenHandle penHandle)
        {
            PenFolder.RequireMode(penHandle, "normal");
            PenFolder.Later(1000, () => PenFolder.Write(penHandle, "mode", "dfu"));
        }

        /// <summary>
        /// Writes the firmware (about a second), returns, and the pen reboots back into normal
        /// mode about a second later.
        /// </summary>
        public static void DfuDownload(PenHandle penHandle, string dfuFile)
        {
            PenFolder.RequireMode(penHandle, "dfu");
            string file = PenFolder.LocalPath(dfuFile);
            if (!File.Exists(file))
                throw new FileNotFoundException("firmware file not found", dfuFile);

            Thread.Sleep(1000);
            File.Copy(file, Path.Combine(PenFolder.Dir(penHandle), "firmware.dfu"), true);
            PenFolder.Write(penHandle, "firmware", Path.GetFileName(file));
            PenFolder.Later(1000, () => PenFolder.Write(penHandle, "mode", "normal"));
        }

        /// <summary>
        /// Removes every app from the pen (about half a second).
        /// </summary>
        public static void MasterReset(PenHandle penHandle)
        {
            PenFolder.RequireMode(penHandle, "normal");
            Thread.Sleep(500);
            string apps = Path.Combine(PenFolder.Dir(penHandle), "apps");
            if (Directory.Exists(apps))
            {
                foreach (string file in Directory.GetFiles(apps))
                    File.Delete(file);
            }
        }
    }

    public class PenTypeInfo
    {
        public int MajorType;
    }

    public class PackageAttribPairs
    {
    }

    public class DesktopMetaInfo
    {
        public string name;
        public string version;
        public string systemInfo;
    }
}
