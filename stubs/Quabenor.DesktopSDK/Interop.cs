// Stand-in for the pen maker's desktop SDK (PenComm.Interop): pen operations by handle on pen folders, see README.
using System;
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

        public static PenStateTypes GetPenState(PenHandle penHandle) { throw new NotImplementedException(); }

        public static void EnterDfuMode(PenHandle penHandle) { throw new NotImplementedException(); }

        public static void DfuDownload(PenHandle penHandle, string dfuFile) { throw new NotImplementedException(); }

        public static void MasterReset(PenHandle penHandle) { throw new NotImplementedException(); }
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
