/*
 * Opens a MainForm and checks its title, its Bundle and Advanced tabs and two key controls, then
 * that the app log file exists under a Logs folder.
 */
using System.IO;
using System.Windows.Forms;
using ProductionFlashing;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainFormOpensWithItsTabsAndWritesTheAppLog()
        {
            using (MainForm form = new MainForm())
            {
                Assert.Equal("Inkwell Flashing Station  v1.0.0.0", form.Text);
                TabControl tabs = (TabControl)Helpers.Find(form, "tabCtrlFWAPP");
                Assert.Equal(new[] { "Bundle", "Advanced" }, new[] { tabs.TabPages[0].Text, tabs.TabPages[1].Text });
                Assert.NotNull(Helpers.Find(form, "MasterResetCheckbox"));
                Assert.NotNull(Helpers.Find(form, "PenStatusList"));
            }
            Assert.True(File.Exists(Path.Combine(MainForm.m_sLogDir, "ProductionFlasher_App.log")));
            // Backslashes become the platform separator first, so the suffix check holds on any
            // OS.
            Assert.EndsWith(Path.Combine("Inkwell", "Logs") + Path.DirectorySeparatorChar, MainForm.m_sLogDir.Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
