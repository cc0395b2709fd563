/*
 * Exercises the ISO 15693 page against two cards. It covers inventory, block write, read and lock,
 * the value write and lock pairs, stay quiet, reset to ready, select, and system info. Before each
 * test the constructor connects on tabPage5 with textBox58 as the log and runs an inventory. That
 * inventory lists both UIDs in textBox81 and copies the first into textBox71 and textBox66, which
 * later tests depend on.
 */
using System.Linq;
using Xunit;

namespace HF_Reader.Tests {
    [Collection("app")]
    public class ISO15693Tests {
        private const string UID1 = "11 22 33 44 01 04 07 E0", UID2 = "55 66 77 88 01 04 07 E0";
        private App app;

        public ISO15693Tests(App app) {
            this.app = app;
            app.Connect("tabPage5", "textBox58");
            app.Click("button33");
        }


        [Fact]
        public void InventoryListsBothCardsAndFillsTheUidFieldsWithTheFirst() {
            // The two entries follow each other with no separator between them.
            Assert.Equal("==> UID1:" + UID1 + "==> UID2:" + UID2, app.Text("textBox81"));
            Assert.Equal(UID1, app.Text("textBox71"));
            Assert.Equal(UID1, app.Text("textBox66"));
        }

        [Fact]
        public void TimedInventoryListsBothCards() {
            // Cleared first so that a match can only come from the timed inventory.
            app.Set("textBox81", "");
            app.Tick("checkBox27", true);
            try {
                Assert.True(app.WaitFor(() => app.C<System.Windows.Forms.TextBox>("textBox81").Text == "==> UID1:" + UID1 + "==> UID2:" + UID2));
            } finally {
                // Turned off in finally so the timed inventory stops even when the wait fails.
                app.Tick("checkBox27", false);
            }
        }

        [Fact]
        public void TwoBlocksWrittenAreReadBack() {
            // Writing uses textBox76 and textBox75 and reading uses textBox73 and textBox74; eight
            // data bytes are written, four per block.
            app.Set("textBox76", "02");
            app.Set("textBox75", "02");
            app.Set("textBox79", "A1 A2 A3 A4 B1 B2 B3 B4");
            app.Click("button34");
            Assert.Contains("success", app.LastReply("textBox58"));
            app.Set("textBox73", "02");
            app.Set("textBox74", "02");
            app.Click("button29");
            // The read reply puts 00 in front of the eight bytes that were written.
            Assert.Contains("00 A1 A2 A3 A4 B1 B2 B3 B4", app.LastReply("textBox58"));
        }

        [Fact]
        public void LockedBlockRefusesWritesAndShowsInItsSecurity() {
            app.Set("textBox76", "05");
            app.Set("textBox75", "01");
            app.Click("button35");
            Assert.Contains("success", app.LastReply("textBox58"));
            // The block fields are unchanged since the lock, so this write targets the block just
            // locked.
            app.Click("button34");
            Assert.Contains("failure", app.LastReply("textBox58"));
            app.Set("textBox112", "22");
            app.Set("textBox110", "04");
            app.Set("textBox109", "02");
            app.Click("button49");
            // A raw request is assembled from textBox112, textBox110 and textBox109, and this
            // exact reply frame is expected for the locked block.
            Assert.Contains("<<  AA 00 04 00 00 00 01", app.LastReply("textBox58"));
        }

        [Theory]
        [InlineData("textBox54", "button17", "button15")]
        [InlineData("textBox49", "button16", "button27")]
        public void WriteSucceedsUntilLocked(string value, string write, string lockButton) {
            app.Set(value, "09");
            app.Click(write);
            Assert.Contains("success", app.LastReply("textBox58"));
            app.Click(lockButton);
            Assert.Contains("success", app.LastReply("textBox58"));
            app.Click(write);
            Assert.Contains("failure", app.LastReply("textBox58"));
        }

        [Fact]
        public void StayQuietLeavesTheNextInventoryAndResetToReadyBringsItBack() {
            app.Click("button26");
            app.Click("button33");
            // After stay quiet, the next inventory lists only the second card, and it appears in
            // the UID1 slot.
            Assert.Equal("==> UID1:" + UID2, app.Text("textBox81"));
            // That inventory copied the second UID into textBox66, so the first UID is put back
            // before reset to ready.
            app.Set("textBox66", UID1);
            app.Click("button24");
            app.Click("button33");
            Assert.Contains(UID1, app.Text("textBox81"));
        }

        [Fact]
        public void SelectLetsASelectFlagRequestReachTheCard() {
            app.Click("button24");
            app.Set("textBox72", "12");
            app.Set("textBox73", "00");
            app.Set("textBox74", "01");
            app.Click("button29");
            // Right after reset to ready, a read with request flags 12 fails; it is tried again
            // after button18.
            Assert.Contains("failure", app.LastReply("textBox58"));
            app.Click("button18");
            app.Click("button29");
            app.Set("textBox72", "22");
            Assert.Contains("success", app.LastReply("textBox58"));
        }

        [Fact]
        public void SystemInfoAndTheTransparentGetSystemInfoAnswer() {
            app.Set("textBox116", "22");
            app.Click("button50");
            Assert.Contains("00 0F " + UID1, app.LastReply("textBox58"));
            // The transparent reply has one extra 00 in front compared with the system info reply.
            app.Click("button48");
            Assert.Contains("00 00 0F " + UID1, app.LastReply("textBox58"));
        }
    }
}
