/*
 * Tests the system page: serial and TCP connect, baud rate search, the network reader search and
 * IP change, the reader address and serial number settings, and the LED, buzzer and relay
 * commands. Results are read from the log in textBox4 and the page's fields. Tests that change
 * reader settings set them back at the end so the rest of the collection still reaches the reader
 * as before.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace HF_Reader.Tests {
    [Collection("app")]
    public class SystemTests {
        private App app;

        public SystemTests(App app) {
            this.app = app;
        }

        private string Log() {
            return app.Text("textBox4");
        }

        /// <summary>
        /// Clears the reader list first, so the wait for a non-empty list can only end through this
        /// search, then returns the listed entries as strings.
        /// </summary>
        private string[] Readers() {
            app.Ui(() => app.C<ComboBox>("comboBox3").Items.Clear());
            app.Click("button9");
            Assert.True(app.WaitFor(() => app.C<ComboBox>("comboBox3").Items.Count > 0));
            return app.Ui(() => app.C<ComboBox>("comboBox3").Items.Cast<object>().Select(i => i.ToString()).ToArray());
        }

        [Fact]
        public void SerialConnectFillsVersionAndSerialNumberThenDisconnects() {
            app.Start("sysPage", "textBox4");
            // The button text flips between CONNECT and DISCONNECT with the link state.
            app.Click("btnConnect");
            Assert.Equal("DISCONNECT", app.Text("btnConnect"));
            Assert.Contains("Connect success", Log());
            Assert.Equal("HF STAND-IN V1.0", app.Text("textBox96"));
            // Eight two-digit uppercase hex bytes separated by single spaces, with no space at
            // either end.
            Assert.Matches("^([0-9A-F]{2} ){7}[0-9A-F]{2}$", app.Text("textBox92"));
            app.Click("btnConnect");
            Assert.Equal("CONNECT", app.Text("btnConnect"));
        }

        [Fact]
        public void BaudSearchSelectsTheRateTheReaderAnswersAt() {
            app.Connect("sysPage", "textBox4");
            // Sets the reader's rate from comboBox1 entry 2 over the open link. After
            // reconnecting, a search that starts from cbBaudrate entry 0 must settle on 38400.
            app.Select("comboBox1", 2);
            app.Click("button32");
            Assert.Contains("success", app.LastReply("textBox4"));
            app.Start("sysPage", "textBox4");
            app.Select("cbBaudrate", 0);
            app.Click("button10");
            Assert.Contains("Search buadrate success", Log());
            Assert.Equal("38400", app.Text("cbBaudrate"));
            // Puts the reader back to comboBox1 entry 0 and cbBaudrate back to entry 0 so later
            // tests connect at the rate they started with.
            app.Connect("sysPage", "textBox4");
            app.Select("comboBox1", 0);
            app.Click("button32");
            app.Start("sysPage", "textBox4");
            app.Select("cbBaudrate", 0);
        }

        [Fact]
        public void BaudSearchWhileConnectedSaysAlreadyConnected() {
            app.Connect("sysPage", "textBox4");
            // The search is refused while a link is open.
            app.Click("button10");
            Assert.Contains("Already connected", Log());
        }

        [Fact]
        public void NetworkSearchFindsTheReaderAndConnectsOverTcp() {
            app.Start("sysPage", "textBox4");
            // checkBox16 switches the page to network mode, where button9 lists the readers it
            // finds in comboBox3.
            app.Tick("checkBox16", true);
            Assert.Contains("192.0.2.1", Readers());
            app.Click("btnConnect");
            Assert.Contains("Connect success", Log());
            Assert.Equal("HF STAND-IN V1.0", app.Text("textBox96"));
            Assert.Matches("^([0-9A-F]{2} ){7}[0-9A-F]{2}$", app.Text("textBox92"));
            app.Click("btnConnect");
        }

        [Fact]
        public void TcpConnectWithNoReaderSelectedDoesNothing() {
            app.Start("sysPage", "textBox4");
            app.Tick("checkBox16", true);
            app.Ui(() => app.C<ComboBox>("comboBox3").Items.Clear());
            // With the list empty, connect writes nothing to the log and the button stays on
            // CONNECT.
            app.Click("btnConnect");
            Assert.Equal("", Log());
            Assert.Equal("CONNECT", app.Text("btnConnect"));
        }

        [Fact]
        public void TcpConnectWhereNothingListensFails() {
            app.Start("sysPage", "textBox4");
            app.Tick("checkBox16", true);
            Readers();
            // Uses port 5001 instead of 5000 and sets it back right after the click, so later TCP
            // tests use 5000 again.
            app.Set("textBox18", "5001");
            app.Click("btnConnect");
            app.Set("textBox18", "5000");
            Assert.Contains("Connect fail", Log());
            Assert.Equal("CONNECT", app.Text("btnConnect"));
        }

        /// <summary>
        /// Opens the Ipmodify dialog with button8 and finds the dialog, its tbIP and its btnModify
        /// by the Name values set in its InitializeComponent. Clicking MODIFY sends the new address
        /// and closes the dialog.
        /// </summary>
        private void ChangeIp(string ip) {
            Readers();
            app.Click("button8");
            app.Ui(() => {
                Form ipmodify = Application.OpenForms["Ipmodify"];
                ipmodify.Controls["tbIP"].Text = ip;
                ((Button)ipmodify.Controls["btnModify"]).PerformClick();
            });
        }

        [Fact]
        public void IpChangeIsWhatTheNextSearchLists() {
            app.Start("sysPage", "textBox4");
            app.Tick("checkBox16", true);
            try {
                ChangeIp("192.0.2.77");
                // The next search lists only the changed address; the finally block sets the old
                // address back.
                Assert.Equal(new[] { "192.0.2.77" }, Readers());
            } finally {
                ChangeIp("192.0.2.1");
            }
        }

        [Fact]
        public void NewAddressTakesLaterCommands() {
            app.Connect("sysPage", "textBox4");
            // comboBox2 entry 5 sets the reader's address, after which cbAddress shows 05.
            app.Select("comboBox2", 5);
            app.Click("button46");
            try {
                Assert.Equal("05", app.Text("cbAddress"));
                app.Set("textBox4", "");
                app.Click("button44");
                // Frames now carry 05 after AA where the other tests' frames carry 00.
                Assert.Contains(">>  AA 05 03 88", Log());
                Assert.Contains("success", Log());
                // A command sent with cbAddress entry 7 fails, because the reader now answers at
                // 05.
                app.Select("cbAddress", 7);
                app.Set("textBox4", "");
                app.Click("button44");
                Assert.Contains("failure", Log());
            } finally {
                // The restore is still sent to 05 so the reader accepts it; afterwards the page
                // shows 00 again.
                app.Select("cbAddress", 5);
                app.Select("comboBox2", 0);
                app.Click("button46");
            }
            Assert.Equal("00", app.Text("cbAddress"));
        }

        [Fact]
        public void NewSerialNumberIsReadBackOnTheNextConnect() {
            app.Connect("sysPage", "textBox4");
            // The padding spaces are dropped: the next connect reads back the eight bytes alone.
            app.Set("textBox9", " 20 26 12 15 AB CD EF 01 ");
            app.Click("button30");
            app.Start("sysPage", "textBox4");
            app.Click("btnConnect");
            Assert.Equal("20 26 12 15 AB CD EF 01", app.Text("textBox92"));
        }

        [Fact]
        public void LedBuzzerAndRelaySucceedAndClearEmptiesTheLog() {
            app.Connect("sysPage", "textBox4");
            app.Click("button44");
            app.Click("button45");
            app.Click("button21");
            // One success line for each of the three commands.
            Assert.Equal(3, Regex.Matches(Log(), "---success").Count);
            Assert.Contains(">>  AA 00 03 88 05 05", Log());
            // button7 empties the log.
            app.Click("button7");
            Assert.Equal("", Log());
        }
    }
}
