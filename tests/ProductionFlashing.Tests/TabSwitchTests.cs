/*
 * Checks that selecting a tab makes its control the form's penAppInfoCtrl and clears the
 * InfoChange flag of the tab being left, while a fresh form starts with both flags set.
 */
using System.Windows.Forms;
using Xunit;

namespace ProductionFlashing.Tests
{
    public class TabSwitchTests
    {
        [Fact]
        public void TheTabThatTakesOverSyncsAndResetsTheOthersChangeFlag()
        {
            Helpers.ClearLastInfo();
            using (MainForm form = new MainForm())
            {
                PenAppInfoControl_Bundles bundles = (PenAppInfoControl_Bundles)Helpers.Find(form, "penAppInfo_Bundles");
                PenAppInfoControl_Advanced advanced = (PenAppInfoControl_Advanced)Helpers.Find(form, "penAppInfo_Advanced");
                Assert.True(bundles.InfoChange && advanced.InfoChange);

                // The Advanced control's own flag is expected to stay set when it takes over.
                Helpers.SelectTab(form, 1);
                Assert.Same(advanced, Helpers.Find(form, "penAppInfoCtrl"));
                Assert.False(bundles.InfoChange);
                Assert.True(advanced.InfoChange);

                Helpers.SelectTab(form, 0);
                Assert.Same(bundles, Helpers.Find(form, "penAppInfoCtrl"));
                Assert.False(advanced.InfoChange);
            }
        }
    }
}
