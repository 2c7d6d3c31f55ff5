// Stand-in for the pen maker's desktop SDK (PenComm): a docked pen is a folder, see README.
using System;
using System.Collections.Generic;
using Quabenor.DesktopSDK.PenComm.Interop;

namespace Quabenor.DesktopSDK.PenComm
{
    public struct PenHandle
    {
        private int _penHandle;

        public static explicit operator PenHandle(int i)
        {
            PenHandle penHandle;
            penHandle._penHandle = i;
            return penHandle;
        }

        public static implicit operator int(PenHandle penHandle)
        {
            return penHandle._penHandle;
        }

        public static bool operator ==(PenHandle penHandle1, PenHandle penHandle2)
        {
            return penHandle1._penHandle == penHandle2._penHandle;
        }

        public static bool operator !=(PenHandle penHandle1, PenHandle penHandle2)
        {
            return penHandle1._penHandle != penHandle2._penHandle;
        }

        public override bool Equals(object obj)
        {
            return obj is PenHandle && this == (PenHandle)obj;
        }

        public override int GetHashCode()
        {
            return _penHandle;
        }

        public override string ToString()
        {
            return _penHandle.ToString();
        }
    }

    public static class SmartpenExceptions
    {
        public class SdkServiceUnavailable : Exception
        {
        }
    }

    public class PenVersionInfo
    {
        public string BootloaderSvnRev = "";
        public string SoftwareModified = "";
        public string SoftwareRev = "";
        public string SoftwareSvnBranch = "";
        public string SoftwareSvnRev = "";
    }

    public class PenHardware
    {
        public PenVersionInfo Version { get { throw new NotImplementedException(); } }

        public void Update() { throw new NotImplementedException(); }
    }

    public class Smartpen
    {
        public ulong PenID { get { throw new NotImplementedException(); } }
        public PenTypeInfo PenType { get { throw new NotImplementedException(); } }
        public PenHandle PenHandle { get { throw new NotImplementedException(); } }
        public PenHardware Hardware { get { throw new NotImplementedException(); } }

        public PenAPI.PenStateTypes State() { throw new NotImplementedException(); }
    }

    public class Smartpens
    {
        public delegate void SmartpenChangeCallback(Smartpen pen);

        public event SmartpenChangeCallback SmartpenAttachNormalEvent;
        public event SmartpenChangeCallback SmartpenAttachDfuEvent;
        public event SmartpenChangeCallback SmartpenDetachNormalEvent;
        public event SmartpenChangeCallback SmartpenDetachDfuEvent;
        public event SmartpenChangeCallback SmartpenDetachUnknownEvent;

        public Smartpens(bool useLog, string logFile, DesktopMetaInfo desktopInfo) { throw new NotImplementedException(); }

        public ICollection<Smartpen> Pens { get { throw new NotImplementedException(); } }

        public void Find() { throw new NotImplementedException(); }
    }
}
