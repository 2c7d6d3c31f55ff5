// Stand-in for the pen maker's desktop SDK (FileXferManager): files on a pen are files in its folder, see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quabenor.DesktopSDK.PenComm;

namespace Quabenor.DesktopSDK.FileXferManager
{
    public static class FileXfer
    {
        /// <summary>
        /// Copies the file into the pen's apps/ folder, over any app of the same file name.
        /// </summary>
        public static void SendFile(PenHandle penHandle, string localFile)
        {
            PenFolder.RequireMode(penHandle, "normal");
            string file = PenFolder.LocalPath(localFile);
            string apps = Path.Combine(PenFolder.Dir(penHandle), "apps");
            Directory.CreateDirectory(apps);
            File.Copy(file, Path.Combine(apps, Path.GetFileName(file)), true);
        }

        /// <summary>
        /// The file names in the pen's apps/ folder.
        /// </summary>
        public static List<string> GetFileList(PenHandle penHandle)
        {
            PenFolder.ReadDocked(penHandle);
            string apps = Path.Combine(PenFolder.Dir(penHandle), "apps");
            if (!Directory.Exists(apps))
                return new List<string>();
            return Directory.GetFiles(apps).Select(Path.GetFileName).OrderBy(n => n).ToList();
        }
    }
}
