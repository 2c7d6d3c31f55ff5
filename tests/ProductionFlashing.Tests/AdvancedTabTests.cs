/*
 * Exercises the Advanced tab of the flashing window: how many pen rows it builds, when it reports
 * Ready, and how a dropped folder fills those rows. Each test builds either a MainForm or a bare
 * PenAppInfoControl_Advanced. It reaches the private rows and their text boxes by field name
 * through Helpers.Find, then checks the status button or the Ready flag after every change. Saved
 * registry settings are cleared first, so a new form starts from defaults rather than from the
 * last run.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Quabenor.DesktopSDK.PenComm.Interop;
using ProductionFlashing;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class AdvancedTabTests
    {
        /// <summary>
        /// Gathers the PenResourceControl rows that are direct children of the tab, in Controls
        /// order; the tests index into that order, with pulse at 0 and vector at 4.
        /// </summary>
        static List<PenResourceControl> Rows(PenAppInfoControl_Advanced advanced)
        {
            List<PenResourceControl> rows = new List<PenResourceControl>();
            foreach (Control control in advanced.Controls)
            {
                if (control is PenResourceControl) rows.Add((PenResourceControl)control);
            }
            return rows;
        }

        [Fact]
        public void PulseWithFirmwareAndAppsAloneMakesTheAdvancedTabReady()
        {
            string folder = Helpers.NewFolder();
            string dfu = Path.Combine(folder, "pulse.dfu");
            Helpers.WriteDfu(dfu, "1.2.3");
            // With no saved settings the row text boxes start empty, so the status reflects only
            // what this test types.
            Helpers.ClearLastInfo();
            using (MainForm form = new MainForm())
            {
                Helpers.SelectTab(form, 1);
                List<PenResourceControl> rows = Rows((PenAppInfoControl_Advanced)Helpers.Find(form, "penAppInfo_Advanced"));
                // The tab is expected to build exactly five pen rows.
                Assert.Equal(5, rows.Count);

                ((TextBox)Helpers.Find(rows[0], "txtFirmware")).Text = dfu;
                TextBox apps = (TextBox)Helpers.Find(rows[0], "txtAppFolder");
                apps.Text = folder;
                // Switching off the other four rows leaves pulse as the only enabled pen, so
                // readiness rests on its firmware and app folder alone.
                for (int i = 1; i < rows.Count; i++) rows[i].IsEnabled = false;

                Button status = (Button)Helpers.Find(form, "FlashingStatusButton");
                // Setting the firmware path reads the file's version at once; the label only has
                // to begin with 1.2.3, which leaves room for build details after it.
                Assert.StartsWith("1.2.3", ((Label)Helpers.Find(rows[0], "lblVersion")).Text);
                Assert.Equal("Ready (Click to start listening for pens)", status.Text);
                // Clearing the apps folder must turn the status back, so the status follows text
                // changes in both directions.
                apps.Text = "";
                Assert.Equal("Set firmware file and applications folder", status.Text);
            }
        }

        [Fact]
        public void ReadyNeedsAnEnabledPenAndEveryEnabledPenReady()
        {
            // Pulse is marked Required and beetle Optional.
            List<PenResourceInfo> infos = new List<PenResourceInfo>()
            { new PenResourceInfo(PenAPI.PenTypeTypes.PEN_TYPE_PULSE, "pulse", "P", "", "", Require_Type.Required, true, true, true),
              new PenResourceInfo(PenAPI.PenTypeTypes.PEN_TYPE_BEETLE, "beetle", "B", "", "", Require_Type.Optional, true, true, true) };
            using (PenAppInfoControl_Advanced advanced = new PenAppInfoControl_Advanced())
            {
                advanced.Initialize(infos);
                List<PenResourceControl> rows = Rows(advanced);
                // With nothing to install every pen is ready on its own.
                advanced.AllowFirmware = false;
                advanced.AllowApp = false;
                // With both rows off there is nothing to flash, so Ready stays false even though
                // nothing is missing.
                rows[0].IsEnabled = rows[1].IsEnabled = false;
                Assert.False(advanced.Ready);
                rows[0].IsEnabled = true;
                Assert.True(advanced.Ready);

                // Apps wanted: pulse has its folder, beetle (enabled) has none.
                advanced.AllowApp = true;
                // The folder is set on the info object rather than in a text box, and the test
                // expects the control to see changes to the infos it was initialized with.
                infos[0].AppFolder = Helpers.NewFolder();
                rows[1].IsEnabled = true;
                // Beetle is only Optional, yet once enabled its missing folder still blocks Ready;
                // disabling it again restores Ready.
                Assert.False(advanced.Ready);
                rows[1].IsEnabled = false;
                Assert.True(advanced.Ready);
            }
        }

        [Fact]
        public void DroppedFolderFillsThePensAndTheCommonApps()
        {
            string root = Helpers.NewFolder();
            // Builds the layout the drop looks for: target\Production holding pulse.dfu, and Apps
            // holding pulse, vector and common folders.
            Directory.CreateDirectory(Path.Combine(root, "target", "Production"));
            Helpers.WriteDfu(Path.Combine(root, "target", "Production", "pulse.dfu"), "1.2.3");
            foreach (string name in new[] { "pulse", "vector", "common" })
            {
                Directory.CreateDirectory(Path.Combine(root, "Apps", name));
            }
            Helpers.ClearLastInfo();
            using (MainForm form = new MainForm())
            {
                PenAppInfoControl_Advanced advanced = (PenAppInfoControl_Advanced)Helpers.Find(form, "penAppInfo_Advanced");
                List<PenResourceControl> rows = Rows(advanced);

                // A folder without that layout changes nothing.
                Drop(advanced, Helpers.NewFolder());
                Assert.Equal("", advanced.CommonAppsFolder);
                Assert.Equal("", ((TextBox)Helpers.Find(rows[0], "txtFirmware")).Text);

                Drop(advanced, root);
                // The expected path joins the parts with backslashes, so this check assumes
                // Windows paths.
                Assert.Equal(root + "\\Apps\\common", advanced.CommonAppsFolder);
                List<PenResourceInfo> infos = advanced.GetPenResourceInfos();
                Assert.True(infos[0].FirmwareReady);
                Assert.Equal(infos[0].FirmwareFile, ((TextBox)Helpers.Find(rows[0], "txtFirmware")).Text);
                Assert.StartsWith("1.2.3", ((Label)Helpers.Find(rows[0], "lblVersion")).Text);
                Assert.True(Directory.Exists(infos[0].AppFolder));
                Assert.Equal("pulse", Path.GetFileName(((TextBox)Helpers.Find(rows[0], "txtAppFolder")).Text));
                Assert.Equal("vector", Path.GetFileName(((TextBox)Helpers.Find(rows[4], "txtAppFolder")).Text));
                // Only pulse.dfu sits in target\Production, and row 1 is expected to get no
                // firmware.
                Assert.Equal("", ((TextBox)Helpers.Find(rows[1], "txtFirmware")).Text);
            }
        }

        /// <summary>
        /// Raises the tab's private drag-drop handler with a FileDrop payload holding one folder,
        /// as a drop from the shell would.
        /// </summary>
        static void Drop(PenAppInfoControl_Advanced advanced, string folder)
        {
            DataObject data = new DataObject(DataFormats.FileDrop, new[] { folder });
            Helpers.Call(advanced, "PenAppInfoControl_Advanced_DragDrop", advanced,
                new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        }
    }
}
