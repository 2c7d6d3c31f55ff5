/*
 * Builds a MainForm over a fresh temp pens folder for each test, in a using block. Docked pens are
 * faked as folders holding a pen.txt and an apps folder. Further helpers build jar bytes, press
 * the status button, snapshot the shared FlashingUtil.Pens list and poll until pens end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Quabenor.DesktopSDK.PenComm;
using Xunit;

namespace ProductionFlashing.Tests
{
    /// <summary>
    /// A MainForm on a temp pens folder, started and stopped as the status button does; Dispose
    /// always leaves listening stopped and the pen list empty.
    /// </summary>
    sealed class PenStation : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "pf-upd-" + Path.GetRandomFileName());
        public readonly string Pens;
        public readonly MainForm Form;

        public PenStation()
        {
            Pens = Directory.CreateDirectory(Path.Combine(Dir, "pens")).FullName;
            // Publishes the pen folder through the process-wide SMARTPENS_DIR variable before the
            // form is built.
            Environment.SetEnvironmentVariable("SMARTPENS_DIR", Pens);
            Helpers.ClearLastInfo();
            // The pen callbacks are kept for the process and bound to the form that made them; this
            // form makes its own.
            MainForm.m_attachedCallback = MainForm.m_detachedCallback = null;
            Form = new MainForm();
        }

        public List<PenResourceInfo> Advanced()
        {
            Helpers.SelectTab(Form, 1);
            return (List<PenResourceInfo>)Helpers.Find(Form, "penResourceInfosAdvanced");
        }

        public string Dock(int handle, int id, int type, params string[] apps)
        {
            // Each pen is a folder named by its handle, holding an apps folder with one file per
            // name given and a pen.txt with its id, type, normal mode and firmware 1.0.0; Dock(3,
            // 1003, 5) makes pens/3 and returns that path.
            string pen = Directory.CreateDirectory(Path.Combine(Pens, handle.ToString(), "apps")).Parent.FullName;
            foreach (string app in apps) File.WriteAllText(Path.Combine(pen, "apps", app), "old");
            File.WriteAllText(Path.Combine(pen, "pen.txt"), string.Format("id={0}\ntype={1}\nmode=normal\nfirmware=1.0.0\n", id, type));
            return pen;
        }

        public string Write(string name, byte[] data)
        {
            // The name's own directory part is created under Dir, so "fw/pulse.dfu" lands in
            // Dir/fw/pulse.dfu.
            string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Dir, Path.GetDirectoryName(name))).FullName, Path.GetFileName(name));
            File.WriteAllBytes(path, data);
            return path;
        }

        public static byte[] Jar(string penletClass)
        {
            MemoryStream stream = new MemoryStream();
            // The archive is disposed before ToArray, so its central directory is in the stream;
            // the manifest holds only a version and the given Penlet-Class.
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create))
            using (StreamWriter w = new StreamWriter(zip.CreateEntry("META-INF/MANIFEST.MF").Open()))
                w.Write("Penlet-Version: 1.0\r\nPenlet-Class: " + penletClass + "\r\n");
            return stream.ToArray();
        }

        public void Click()
        {
            Helpers.Call(Form, "FlashingStatusButton_Click", null, EventArgs.Empty);
        }

        public static IPenUpdater[] Updaters()
        {
            // Takes a copy under a lock on FlashingUtil.Pens, so callers enumerate a snapshot
            // rather than the live list.
            lock (FlashingUtil.Pens) return FlashingUtil.Pens.ToArray();
        }

        public static void WaitFor(Func<bool> condition, string what, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // Pumps the message loop between 50 ms polls so form events and timers can run on this
            // thread; on timeout the assert fails and lists every updater's text.
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what + ": " + string.Join(" | ", Updaters().Select(u => u.ToString())));
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        public static IPenUpdater WaitForEnd(ulong penId)
        {
            IPenUpdater u = null;
            // Passes only once an updater with this pen id exists and is in Finished or Error; the
            // last one found is returned.
            WaitFor(() => (u = Updaters().FirstOrDefault(p => p.Config.PenID == penId)) != null
                && (u.State == ProcessState.Finished || u.State == ProcessState.Error), "pen " + penId);
            return u;
        }

        public static Smartpens Smartpens
        {
            // Reads MainForm's private static m_Smartpens by reflection; Dispose allows for it
            // being null.
            get { return (Smartpens)typeof(MainForm).GetField("m_Smartpens", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null); }
        }

        public void Dispose()
        {
            if ((bool)Helpers.Find(Form, "m_fRunning"))
            {
                // No pen is busy any more, so the stop shows no abort prompt.
                foreach (IPenUpdater u in Updaters()) u.Abort();
                lock (FlashingUtil.Pens) FlashingUtil.Pens.Clear();
                Click();
            }
            lock (FlashingUtil.Pens) FlashingUtil.Pens.Clear();
            MainForm.m_attachedCallback = MainForm.m_detachedCallback = null;
            Form.Dispose();
            Directory.Delete(Dir, true);
            // Lets the stand-in see the pens leave before the next test docks its own.
            Smartpens pens = Smartpens;
            // Polls at most 100 times at 50 ms, about five seconds, then goes on even if pens
            // remain.
            for (int i = 0; i < 100 && pens != null && pens.Pens.Count > 0; i++) Thread.Sleep(50);
        }
    }
}
