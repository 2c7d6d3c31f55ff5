// Stand-in for the pen maker's desktop SDK (PenComm): a docked pen is a folder, see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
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
        private readonly int _handle;

        internal PenHardware(int handle) { _handle = handle; }

        /// <summary>
        /// SoftwareRev is the firmware= value of pen.txt; the other fields stay empty.
        /// </summary>
        public PenVersionInfo Version
        {
            get { return new PenVersionInfo { SoftwareRev = PenFolder.ReadDocked(_handle)["firmware"] }; }
        }

        public void Update() { PenFolder.ReadDocked(_handle); }
    }

    /// <summary>
    /// One pen folder; every property reads the folder again, so it tells the pen's current state.
    /// </summary>
    public class Smartpen
    {
        private readonly int _handle;

        internal Smartpen(int handle) { _handle = handle; }

        /// <summary>
        /// 0 while the pen is in dfu mode.
        /// </summary>
        public ulong PenID
        {
            get
            {
                Dictionary<string, string> pen = PenFolder.ReadDocked(_handle);
                return pen["mode"] == "dfu" ? 0 : ulong.Parse(pen["id"]);
            }
        }

        public PenTypeInfo PenType
        {
            get { return new PenTypeInfo { MajorType = int.Parse(PenFolder.ReadDocked(_handle)["type"]) }; }
        }

        public PenHandle PenHandle { get { return (PenHandle)_handle; } }

        public PenHardware Hardware { get { return new PenHardware(_handle); } }

        public PenAPI.PenStateTypes State() { return PenAPI.GetPenState(PenHandle); }
    }

    /// <summary>
    /// Watches the pens folder: Find reports the docked pens at once, then a background thread
    /// polls every 250 ms and raises attach and detach events for the changes.
    /// </summary>
    public class Smartpens
    {
        public delegate void SmartpenChangeCallback(Smartpen pen);

        public event SmartpenChangeCallback SmartpenAttachNormalEvent;
        public event SmartpenChangeCallback SmartpenAttachDfuEvent;
        public event SmartpenChangeCallback SmartpenDetachNormalEvent;
        public event SmartpenChangeCallback SmartpenDetachDfuEvent;
        public event SmartpenChangeCallback SmartpenDetachUnknownEvent;

        // Reported pens by handle, with the mode they were reported in; Find and the poll share this lock.
        private readonly SortedDictionary<int, string> _reported = new SortedDictionary<int, string>();
        private readonly string _logFile;
        private Thread _poll;

        public Smartpens(bool useLog, string logFile, DesktopMetaInfo desktopInfo)
        {
            if (useLog)
            {
                _logFile = PenFolder.LocalPath(logFile);
                Directory.CreateDirectory(Path.GetDirectoryName(_logFile));
                Log(string.Format("Smartpens for {0} {1} ({2})", desktopInfo.name, desktopInfo.version, desktopInfo.systemInfo));
            }
        }

        public ICollection<Smartpen> Pens
        {
            get
            {
                lock (_reported)
                {
                    return _reported.Keys.Select(h => new Smartpen(h)).ToList();
                }
            }
        }

        /// <summary>
        /// Throws SdkServiceUnavailable when SMARTPENS_DIR is unset or its folder is missing.
        /// </summary>
        public void Find()
        {
            string root = PenFolder.Root();
            if (root == null || !Directory.Exists(root))
                throw new SmartpenExceptions.SdkServiceUnavailable();

            lock (_reported)
            {
                Poll();
                if (_poll == null)
                {
                    _poll = new Thread(PollLoop) { IsBackground = true, Name = "Smartpens poll" };
                    _poll.Start();
                }
            }
        }

        private void PollLoop()
        {
            while (true)
            {
                Thread.Sleep(250);
                try
                {
                    lock (_reported)
                    {
                        Poll();
                    }
                }
                catch (Exception ex)
                {
                    Log("Poll failed: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Compares the folder with the reported pens; the caller holds the lock. The record is
        /// brought up to date before any event is raised.
        /// </summary>
        private void Poll()
        {
            Dictionary<int, string> docked = new Dictionary<int, string>();
            string root = PenFolder.Root();
            if (root != null && Directory.Exists(root))
            {
                foreach (string dir in Directory.GetDirectories(root))
                {
                    int handle;
                    if (!int.TryParse(Path.GetFileName(dir), out handle))
                        continue;
                    string mode = PenFolder.Mode(handle);
                    if (mode != null)
                        docked[handle] = mode;
                }
            }

            List<KeyValuePair<SmartpenChangeCallback, int>> events = new List<KeyValuePair<SmartpenChangeCallback, int>>();
            foreach (KeyValuePair<int, string> pen in _reported.ToList())
            {
                string mode;
                if (docked.TryGetValue(pen.Key, out mode) && mode == pen.Value)
                    continue;
                // A folder still there with no readable pen.txt is a pen in an unknown state.
                bool unknown = mode == null && root != null && Directory.Exists(PenFolder.Dir(pen.Key));
                SmartpenChangeCallback detach = unknown ? SmartpenDetachUnknownEvent
                    : pen.Value == "dfu" ? SmartpenDetachDfuEvent : SmartpenDetachNormalEvent;
                Log(string.Format("Detach pen {0} ({1})", pen.Key, unknown ? "unknown" : pen.Value));
                events.Add(new KeyValuePair<SmartpenChangeCallback, int>(detach, pen.Key));
                _reported.Remove(pen.Key);
            }
            foreach (KeyValuePair<int, string> pen in docked.OrderBy(p => p.Key))
            {
                if (_reported.ContainsKey(pen.Key))
                    continue;
                Log(string.Format("Attach pen {0} ({1})", pen.Key, pen.Value));
                events.Add(new KeyValuePair<SmartpenChangeCallback, int>(
                    pen.Value == "dfu" ? SmartpenAttachDfuEvent : SmartpenAttachNormalEvent, pen.Key));
                _reported[pen.Key] = pen.Value;
            }

            foreach (KeyValuePair<SmartpenChangeCallback, int> e in events)
            {
                if (e.Key != null)
                    e.Key(new Smartpen(e.Value));
            }
        }

        private void Log(string message)
        {
            if (_logFile == null)
                return;
            lock (_reported)
            {
                File.AppendAllText(_logFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", DateTime.Now, message, Environment.NewLine));
            }
        }
    }

    /// <summary>
    /// Reads and writes the pen folders: $SMARTPENS_DIR/&lt;handle&gt;/pen.txt with key=value lines.
    /// </summary>
    internal static class PenFolder
    {
        // Taken around every read and write of a pen.txt, so nobody reads one half written.
        private static readonly object Sync = new object();

        /// <summary>
        /// Backslashes in a path given to the stand-in are read as separators.
        /// </summary>
        public static string LocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// The pens folder, read from SMARTPENS_DIR at each call; null when unset.
        /// </summary>
        public static string Root()
        {
            string root = Environment.GetEnvironmentVariable("SMARTPENS_DIR");
            return string.IsNullOrEmpty(root) ? null : LocalPath(root);
        }

        /// <summary>
        /// The pen's folder; null when SMARTPENS_DIR is unset.
        /// </summary>
        public static string Dir(int handle)
        {
            string root = Root();
            return root == null ? null : Path.Combine(root, handle.ToString());
        }

        /// <summary>
        /// The pen's pen.txt, or null when the folder or the file is gone.
        /// </summary>
        public static Dictionary<string, string> Read(int handle)
        {
            lock (Sync)
            {
                string dir = Dir(handle);
                if (dir == null || !File.Exists(Path.Combine(dir, "pen.txt")))
                    return null;
                Dictionary<string, string> pen = new Dictionary<string, string>();
                foreach (string line in File.ReadAllLines(Path.Combine(dir, "pen.txt")))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                        pen[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
                return pen;
            }
        }

        /// <summary>
        /// "normal" or "dfu"; null when pen.txt can't be read or tells no valid mode.
        /// </summary>
        public static string Mode(int handle)
        {
            return ModeOf(Read(handle));
        }

        private static string ModeOf(Dictionary<string, string> pen)
        {
            string mode;
            if (pen == null || !pen.TryGetValue("mode", out mode) || (mode != "normal" && mode != "dfu"))
                return null;
            return mode;
        }

        public static Dictionary<string, string> ReadDocked(int handle)
        {
            Dictionary<string, string> pen = Read(handle);
            if (ModeOf(pen) == null)
                throw new InvalidOperationException(string.Format("pen {0} is not docked", handle));
            return pen;
        }

        /// <summary>
        /// Throws InvalidOperationException unless the pen is docked in the given mode.
        /// </summary>
        public static void RequireMode(int handle, string mode)
        {
            if (ModeOf(ReadDocked(handle)) != mode)
                throw new InvalidOperationException(string.Format("pen {0} is not in {1} mode", handle, mode));
        }

        /// <summary>
        /// Sets one key of pen.txt; false when the pen is gone.
        /// </summary>
        public static bool Write(int handle, string key, string value)
        {
            lock (Sync)
            {
                Dictionary<string, string> pen = Read(handle);
                if (pen == null)
                    return false;
                pen[key] = value;
                File.WriteAllLines(Path.Combine(Dir(handle), "pen.txt"), pen.Select(p => p.Key + "=" + p.Value).ToArray());
                return true;
            }
        }

        /// <summary>
        /// Runs a pen's later step (a reboot) on a thread of its own; a pen gone by then is left alone.
        /// </summary>
        public static void Later(int milliseconds, Action step)
        {
            Thread thread = new Thread(() =>
            {
                Thread.Sleep(milliseconds);
                try { step(); }
                catch (IOException) { }
            }) { IsBackground = true };
            thread.Start();
        }
    }
}
