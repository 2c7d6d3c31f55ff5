// Stand-in for the pen maker's desktop SDK (FileXferManager): files on a pen are files in its folder, see README.
using System;
using System.Collections.Generic;
using Quabenor.DesktopSDK.PenComm;

namespace Quabenor.DesktopSDK.FileXferManager
{
    public static class FileXfer
    {
        public static void SendFile(PenHandle penHandle, string localFile) { throw new NotImplementedException(); }

        public static List<string> GetFileList(PenHandle penHandle) { throw new NotImplementedException(); }
    }
}
