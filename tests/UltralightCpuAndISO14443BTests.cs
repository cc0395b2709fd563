/*
 * Covers the Ultralight, CPU card and ISO 14443B pages, with each test connecting to its own tab
 * and log. The tests cover search and halt, page write and read, RATS followed by APDU and antenna
 * reset, and the 14443B search, attrib, transmit, halt and reset sequence.
 */
using System.Linq;
using Xunit;

namespace HF_Reader.Tests {
    [Collection("app")]
    public class UltralightCpuAndISO14443BTests {
        private App app;

        public UltralightCpuAndISO14443BTests(App app) {
            this.app = app;
        }


        [Fact]
        public void UltralightSearchAndHalt() {
            app.Connect("tabPage2", "textBox45");
            app.Click("button6");
            Assert.Equal("E5 3A 7C 19", app.Text("textBox16"));
            app.Click("button5");
            Assert.Contains("success", app.LastReply("textBox45"));
            app.Click("button6");
            app.Tick("checkBox13", true);
            app.Click("button6");
            app.Tick("checkBox14", true);
            // Of the three searches only two get a reply carrying the UID: the first one and the
            // one made after checkBox13 was ticked. The search right after halt gets none.
            Assert.Equal(2, app.Text("textBox45").Split('\n').Count(l => l.StartsWith("<<") && l.Contains("E5 3A 7C 19")));
        }

        [Fact]
        public void UltralightPageWrittenIsReadBackAndAShortWriteIsRefused() {
            app.Connect("tabPage2", "textBox45");
            app.Set("cbPageAddr", "06");
            app.Set("tbULWriteData", "A1 B2 C3 D4");
            app.Click("btnULWrite");
            // A page holds four bytes, so the read returns exactly the four bytes written.
            app.Click("btnULRead");
            Assert.Equal("A1 B2 C3 D4", app.Text("tbULReadData"));
            app.Set("tbULWriteData", "A1 B2 C3");
            app.Click("btnULWrite");
            // Three bytes are refused, with this message as the last line of the log.
            Assert.EndsWith("write length is err\r\n", app.Text("textBox45"));
        }

        [Fact]
        public void CpuApduAnswersAfterRatsAndNotAfterAntennaReset() {
            app.Connect("tabPage3", "textBox46");
            app.Click("button14");
            // The expected reply to button14.
            Assert.Contains("<<  AA 00 07 00 06 77 77 81 02 80", app.LastReply("textBox46"));
            app.Click("btnApdu");
            // Eight data bytes followed by 90 00.
            Assert.Matches("<<  AA 00 0B 00 ([0-9A-F]{2} ){8}90 00 ", app.LastReply("textBox46"));
            app.Click("button13");
            Assert.Contains("success", app.LastReply("textBox46"));
            // After button13 resets the antenna, the same APDU fails.
            app.Click("btnApdu");
            Assert.Contains("failure", app.LastReply("textBox46"));
        }

        [Fact]
        public void ISO14443BSearchAttribTransmitHaltAndReset() {
            app.Connect("tabPage4", "textBox47");
            app.Click("button20");
            Assert.Equal("11 22 33 44", app.Text("textBox60"));
            // The reply to button19 carries 50 followed by the four bytes the search found.
            app.Click("button19");
            Assert.Contains("50 11 22 33 44", app.LastReply("textBox47"));
            app.Click("button40");
            Assert.Contains("success", app.LastReply("textBox47"));
            app.Set("textBox69", "00 84 00 00 04");
            app.Click("button22");
            // Four data bytes, then 90 00.
            Assert.Matches("<<  AA 00 07 00 ([0-9A-F]{2} ){4}90 00 ", app.LastReply("textBox47"));
            app.Click("button39");
            Assert.Contains("success", app.LastReply("textBox47"));
            app.Click("button20");
            Assert.Contains("failure", app.LastReply("textBox47"));
            // The halted card is not found again until button23 is clicked; the search after that
            // succeeds.
            app.Click("button23");
            app.Click("button20");
            Assert.Contains("success", app.LastReply("textBox47"));
        }
    }
}
