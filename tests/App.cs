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

        public void Dispose() {
            Ui(() => Form.Close());
            ui.Join();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<App> {
    }
}
