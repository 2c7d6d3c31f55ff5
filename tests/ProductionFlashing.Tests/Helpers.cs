using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ProductionFlashing.Tests
{
    /// <summary>
    /// Reaches the form's designer fields and private handlers, as the designer and the pen
    /// events do, and makes the files that the tests feed the program.
    /// </summary>
    static class Helpers
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;

        public static object Find(object owner, string field)
        {
            Type type = owner as Type ?? owner.GetType();
            return type.GetField(field, Any).GetValue(owner is Type ? null : owner);
        }

        public static void Set(object owner, string field, object value)
        {
            Type type = owner as Type ?? owner.GetType();
            type.GetField(field, Any).SetValue(owner is Type ? null : owner, value);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            Type type = owner as Type ?? owner.GetType();
            return type.GetMethod(method, Any).Invoke(owner is Type ? null : owner, args);
        }

        /// <summary>
        /// A new empty folder under the temp folder.
        /// </summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pf-test-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Forgets the last run's settings, so a new MainForm starts from the defaults.
        /// </summary>
        public static void ClearLastInfo()
        {
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Quabenor\FlashingTools", false);
        }

        /// <summary>
        /// A firmware file whose $VER table gives the version, date, branch (version guid) and
        /// build number.
        /// </summary>
        public static byte[] Dfu(string version, string date = "2026/12/01", string branch = "main", string build = "45")
        {
            List<byte> data = new List<byte>(new byte[16]);
            int verStart = data.Count;
            data.AddRange(Encoding.ASCII.GetBytes("$VER\0\0\0\0"));
            const int address = 0x10000;
            AddInt(data, address);
            // Version id, version, build time, guid, owner, feature lock, build config, entry time, build number.
            string[] fields = { null, version, date, branch, null, null, null, null, build };
            int strings = verStart + 12 + fields.Length * 4;
            List<byte> text = new List<byte>();
            foreach (string field in fields)
            {
                AddInt(data, field == null ? 0 : address + strings - verStart + text.Count);
                if (field != null)
                {
                    text.AddRange(Encoding.ASCII.GetBytes(field + "\0"));
                }
            }
            data.AddRange(text);
            return data.ToArray();
        }

        public static string WriteDfu(string path, string version, string date = "2026/12/01", string branch = "main", string build = "45")
        {
            File.WriteAllBytes(path, Dfu(version, date, branch, build));
            return path;
        }

        /// <summary>
        /// A bundle for pulse (firmware 1.2.3, build 45) and chameleon (2.0.1, no build number);
        /// without chameleon's firmware file the bundle still names it.
        /// </summary>
        public static string WriteBundle(string path, bool chameleonFirmware = true)
        {
            using (ZipArchive zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("update.xml").Open()))
                {
                    w.Write("<UpdateInfo><Description>Factory 1.2</Description><GroupList>");
                    foreach (string pen in new[] { "1 pulse", "2 cham" })
                    {
                        w.Write("<UpdateGroup><Folder>Files</Folder><PenTypeList><int>{0}</int></PenTypeList><FileList><UpdateFile>"
                            + "<FileName>Files/{1}.dfu</FileName><FileType>Firmware</FileType></UpdateFile></FileList></UpdateGroup>", pen.Split(' ')[0], pen.Split(' ')[1]);
                    }
                    w.Write("</GroupList></UpdateInfo>");
                }
                using (BinaryWriter w = new BinaryWriter(zip.CreateEntry("Files/pulse.dfu").Open())) w.Write(Dfu("1.2.3", build: "45"));
                if (chameleonFirmware)
                    using (BinaryWriter w = new BinaryWriter(zip.CreateEntry("Files/cham.dfu").Open())) w.Write(Dfu("2.0.1", build: ""));
            }
            return path;
        }

        /// <summary>
        /// Types a bundle path into the Bundle tab and waits for the tab to load it.
        /// </summary>
        public static void LoadBundle(PenAppInfoControl_Bundles tab, string bundle)
        {
            ((TextBox)Find(tab, "txtBundle")).Text = bundle;
            if (!((Thread)Find(tab, "extractThread")).Join(30000))
            {
                throw new TimeoutException("bundle load");
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Selects a tab as a click does; a form never shown raises no Selected event itself.
        /// </summary>
        public static void SelectTab(MainForm form, int index)
        {
            TabControl tabs = (TabControl)Find(form, "tabCtrlFWAPP");
            tabs.SelectedIndex = index;
            Call(form, "tabCtrlFWAPP_Selected", tabs, new TabControlEventArgs(tabs.TabPages[index], index, TabControlAction.Selected));
        }

        static void AddInt(List<byte> data, int value)
        {
            data.AddRange(BitConverter.GetBytes(value));
        }
    }
}
