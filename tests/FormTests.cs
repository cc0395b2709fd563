using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HF_Reader.Tests {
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
    }
}
