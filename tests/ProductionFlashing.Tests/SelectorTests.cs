/*
 * Checks PenResourceSelector after a firmware file is picked in its browse dialog. The selector is
 * expected to find the pen's app folder and the common apps folder from the folders around that
 * file, and to write them to the PenResourceInfo only on Commit. A timer answers the modal file
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Quabenor.DesktopSDK.PenComm.Interop;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class SelectorTests
    {
        /// <summary>
        /// Answers the next file dialog with the given path, as a user typing it would.
        /// </summary>
        static Timer AnswerFileDialog(string path)
        {
            // A Forms timer ticks on the UI thread, so it fires while the modal dialog pumps
            // messages, retrying every 300 ms until it finds an Open button.
            Timer timer = new Timer();
            timer.Interval = 300;
            timer.Tick += (s, e) =>
            {
                // OpenForms is copied first, since clicking Open closes the dialog and changes the
                // collection mid-loop.
                foreach (Form dialog in new System.Collections.ArrayList(Application.OpenForms))
                {
                    foreach (Control control in dialog.Controls)
                    {
                        ComboBox box = control as ComboBox;
                        if (box != null && box.DropDownStyle == ComboBoxStyle.DropDown)
                            box.Text = path;
                    }
                    foreach (Control control in dialog.Controls)
                    {
                        if (control is Button && control.Text == "Open")
                        {
                            // Stopped before the click so a later tick cannot answer another
                            // dialog.
                            timer.Stop();
                            ((Button)control).PerformClick();
                        }
                    }
                }
            };
            timer.Start();
            return timer;
        }

        static string FullPath(string path)
        {
            // Treats both separator styles alike and drops a trailing slash, so paths built either
            // way compare equal.
            return Path.GetFullPath(path.Replace('\\', '/')).TrimEnd('/');
        }

        [Fact]
        public void PickingFirmwareFindsTheAppFoldersAndCommitHandsThemOn()
        {
            string root = Helpers.NewFolder();
            List<PenResourceInfo> infos = new List<PenResourceInfo>();
            foreach (string name in new[] { "pulse", "chameleon" })
            {
                infos.Add(new PenResourceInfo(PenAPI.PenTypeTypes.PEN_TYPE_PULSE, name, "P", "", "", Require_Type.Required, true, true, true));
                Directory.CreateDirectory(Path.Combine(root, "Apps", name));
            }
            File.WriteAllText(Path.Combine(root, "Apps", "pulse", "LS_Movies.jar"), "");
            Directory.CreateDirectory(Path.Combine(root, "Apps", "common"));
            File.WriteAllText(Path.Combine(root, "Apps", "common", "LS_Tutorial_Pages_pen.afd"), "");
            // The firmware sits in target/Production/1.2.3 under root, and the apps under
            // root/Apps, with one folder per pen name and a common folder.
            string production = Path.Combine(root, "target", "Production", "1.2.3");
            Directory.CreateDirectory(production);
            string dfu = Helpers.WriteDfu(Path.Combine(production, "pulse.dfu"), "1.2.3");

            using (PenResourceSelector selector = new PenResourceSelector(infos[0], infos))
            using (AnswerFileDialog(dfu))
            {
                Helpers.Call(selector, "btnBrowse_Click", null, EventArgs.Empty);
                // Before Commit the info still has an empty firmware path, while the selector
                // already reports the common apps folder.
                Assert.Equal("", infos[0].FirmwareFile);
                Assert.Equal(Path.Combine(root, "Apps", "common"), FullPath(selector.CommonApps));

                selector.Commit();
            }

            Assert.Equal(dfu, infos[0].FirmwareFile);
            Assert.True(infos[0].FirmwareReady);
            Assert.Equal("1.2.3", infos[0].FirmwareInfo.BuildVersion);
            Assert.Equal(Path.Combine(root, "Apps", "pulse"), FullPath(infos[0].AppFolder));
        }
    }
}
