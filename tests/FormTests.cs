/*
 * Checks the main form's tab pages: their names and order, and that the items under the 查看 menu
 * select those pages one by one.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HF_Reader.Tests {
    /// <summary>
    /// Test classes in the app collection share one App and run one after another rather than in
    /// parallel.
    /// </summary>
    [Collection("app")]
    public class FormTests {
        private App app;

        public FormTests(App app) {
            this.app = app;
        }

        [Fact]
        public void OpensWithItsSixTabs() {
            string[] names = app.Ui(() => app.C<TabControl>("tabControl").TabPages.Cast<TabPage>().Select(p => p.Name).ToArray());
            Assert.Equal(new[] { "sysPage", "tabPage1", "tabPage2", "tabPage3", "tabPage4", "tabPage5" }, names);
        }

        [Fact]
        public void ViewMenuSelectsEachPage() {
            // Each item is clicked in turn and the selected tab is read right after, so the menu
            // items must follow the tab order.
            string[] pages = app.Ui(() => ((ToolStripMenuItem)app.Form.MainMenuStrip.Items["查看ToolStripMenuItem"]).DropDownItems.Cast<ToolStripItem>()
                .Select(item => { item.PerformClick(); return app.C<TabControl>("tabControl").SelectedTab.Name; }).ToArray());
            Assert.Equal(new[] { "sysPage", "tabPage1", "tabPage2", "tabPage3", "tabPage4", "tabPage5" }, pages);
        }
    }
}
