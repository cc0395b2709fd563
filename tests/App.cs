using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using HF_Reader;
using Xunit;

namespace HF_Reader.Tests {
    /// <summary>
    /// Runs Form1 as Program does, on its own UI thread, for every test of the collection; the
    /// tests reach its controls by name and act on the UI thread through Invoke.
    /// </summary>
    public class App : IDisposable {
        public Form1 Form;
        private Thread ui;

        public App() {
            ManualResetEvent shown = new ManualResetEvent(false);
            ui = new Thread(() => {
                Form = new Form1();
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            shown.WaitOne(30000);
        }

        public void Ui(Action action) {
            Form.Invoke(action);
        }

        public T Ui<T>(Func<T> func) {
            return (T)Form.Invoke(func);
        }

        public T C<T>(string name) where T : Control {
            return (T)Form.Controls.Find(name, true).Single();
        }

        public void Click(string name) {
            Ui(() => C<Button>(name).PerformClick());
        }

        public string Text(string name) {
            return Ui(() => C<Control>(name).Text);
        }

        public void Set(string name, string text) {
            Ui(() => { C<Control>(name).Text = text; });
        }

        public void Tick(string name, bool ticked) {
            Ui(() => { C<CheckBox>(name).Checked = ticked; });
        }

        public void Select(string combo, int index) {
            Ui(() => { C<ComboBox>(combo).SelectedIndex = index; });
        }

        /// <summary>
        /// Disconnects, goes back to the serial link, then shows the page with its log cleared.
        /// </summary>
        public void Start(string page, string log) {
            Ui(() => C<TabControl>("tabControl").SelectedTab = C<TabPage>("sysPage"));
            if (Text("btnConnect") == "DISCONNECT")
                Click("btnConnect");
            Tick("checkBox15", true);
            Show(page, log);
        }

        public void Show(string page, string log) {
            Ui(() => C<TabControl>("tabControl").SelectedTab = C<TabPage>(page));
            Set(log, "");
        }

        /// <summary>
        /// Connects at the selected baud rate over the serial link and shows the page.
        /// </summary>
        public void Connect(string page, string log) {
            Start("sysPage", "textBox4");
            Click("btnConnect");
            Assert.Equal("DISCONNECT", Text("btnConnect"));
            Show(page, log);
        }

        /// <summary>
        /// The last received frame that a log shows, with its success or failure.
        /// </summary>
        public string LastReply(string log) {
            return Text(log).Split('\n').Last(l => l.StartsWith("<<"));
        }

        public bool WaitFor(Func<bool> condition, int ms = 5000) {
            for (int waited = 0; waited < ms; waited += 100) {
                if (Ui(condition))
                    return true;
                Thread.Sleep(100);
            }
            return Ui(condition);
        }

        public void Dispose() {
            Ui(() => Form.Close());
            ui.Join();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<App> {
    }
}
