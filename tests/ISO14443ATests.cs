/*
 * Drives the ISO 14443A page against one card with UID E5 3A 7C 19. It checks UID reads, halt,
 * block read and write, value blocks, a wrong key, and the timed read and write options, all by
 * what the page's log shows. xUnit builds a new instance for every test, so the constructor
 * connects on tabPage1 with textBox15 as the log before each one.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace HF_Reader.Tests {
    [Collection("app")]
    public class ISO14443ATests {
        private const string UID = "E5 3A 7C 19";
        private App app;

        public ISO14443ATests(App app) {
            this.app = app;
            app.Connect("tabPage1", "textBox15");
        }

        private string Log() {
            return app.Text("textBox15");
        }


        [Fact]
        public void GetUidLogsTheCardsUid() {
            app.Click("button12");
            // The reply carries 00 directly before the UID.
            Assert.Contains("00 " + UID, app.LastReply("textBox15"));
            Assert.Contains("success", app.LastReply("textBox15"));
        }

        [Fact]
        public void AfterHaltOnlyGetUidWithAllFindsTheCard() {
            // Once halted, the card no longer answers the plain UID request. Ticking checkBox28
            // must leave checkBox29 clear, and the request made in that state finds the card.
            app.Click("button11");
            app.Click("button12");
            Assert.Contains("failure", app.LastReply("textBox15"));
            app.Tick("checkBox28", true);
            Assert.False(app.Ui(() => app.C<System.Windows.Forms.CheckBox>("checkBox29").Checked));
            app.Click("button12");
            app.Tick("checkBox29", true);
            Assert.Contains(UID, app.LastReply("textBox15"));
        }

        [Fact]
        public void TwoBlocksWrittenAreReadBack() {
            // Bytes 0x40 to 0x5F written as "40 41 … 5F": 32 bytes, 16 for each of the two blocks.
            string data = string.Join(" ", Enumerable.Range(0x40, 32).Select(b => b.ToString("X2")));
            app.Set("textBox100", "02");
            app.Set("textBox99", "08");
            app.Set("textBox27", data);
            app.Click("button3");
            Assert.Contains("success", app.LastReply("textBox15"));
            app.Set("textBox26", "02");
            app.Set("textBox11", "08");
            app.Click("button1");
            Assert.Contains(UID + " " + data, app.LastReply("textBox15"));
        }

        [Fact]
        public void ValueBlockInitIncrementAndDecrement() {
            // The value is little-endian: 0x64 is 100, adding 5 gives 0x69 (105), and subtracting
            // 2 then gives 0x67 (103), matching the two checks.
            app.Set("textBox101", "64 00 00 00");
            app.Click("button25");
            app.Set("textBox13", "05 00 00 00");
            app.Click("button4");
            Assert.Contains(UID + " 69 00 00 00", app.LastReply("textBox15"));
            app.Set("textBox2", "02 00 00 00");
            app.Click("button2");
            Assert.Contains(UID + " 67 00 00 00", app.LastReply("textBox15"));
        }

        [Fact]
        public void WrongKeyFails() {
            app.Set("textBox10", "FF FF FF FF FF FE");
            app.Click("button1");
            // The key is put back before the assert, so a failing check does not leave the wrong
            // key in place for later tests.
            app.Set("textBox10", "FF FF FF FF FF FF");
            Assert.Contains("failure", app.LastReply("textBox15"));
        }

        [Theory]
        [InlineData("checkBox1", ">>  AA 00 0A 20")]
        [InlineData("checkBox33", ">>  AA 00 1A 21")]
        public void TimedCommandRepeatsUntilUnticked(string box, string frame) {
            app.Set("textBox26", "01");
            app.Set("textBox100", "01");
            app.Tick(box, true);
            // Waits for at least three sends of the frame. After unticking, no further send may
            // appear within 2.5 s.
            Assert.True(app.WaitFor(() => Regex.Matches(Log(), frame).Count >= 3));
            app.Tick(box, false);
            int sent = Regex.Matches(Log(), frame).Count;
            Thread.Sleep(2500);
            Assert.Equal(sent, Regex.Matches(Log(), frame).Count);
        }

        [Fact]
        public void TimedReadTakesOverFromTimedWrite() {
            app.Set("textBox26", "01");
            app.Set("textBox100", "01");
            app.Tick("checkBox33", true);
            app.Tick("checkBox1", true);
            try {
                // Ticking checkBox1 must untick checkBox33, so only the timed read stays on.
                Assert.False(app.Ui(() => app.C<System.Windows.Forms.CheckBox>("checkBox33").Checked));
                Assert.True(app.WaitFor(() => Regex.Matches(Log(), ">>  AA 00 0A 20").Count >= 3));
            } finally {
                // Unticked in finally so the repeating command does not carry on into later tests.
                app.Tick("checkBox1", false);
            }
        }
    }
}
