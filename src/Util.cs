using System;
using System.Text;

namespace HF_Reader {
    /// <summary>
    /// Hex text conversions for the input boxes and the log.
    /// </summary>
    public static class Util {
        /// <summary>
        /// Parses hex text with or without spaces, "00 84 00 00 08" or "0084000008".
        /// </summary>
        public static byte[] hexStringtoBytes(string hex) {
            hex = hex.Replace(" ", "");
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++) {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        public static byte hexToByte(string hex) {
            return Convert.ToByte(hex.Trim(), 16);
        }

        public static string byteToHex(byte b) {
            return b.ToString("X2");
        }

        public static string bytesToHexString(byte[] bytes, int length) {
            return bytesToHexString(bytes, 0, length);
        }

        /// <summary>
        /// The bytes from start up to, not including, end, as "04 A1 B2".
        /// </summary>
        public static string bytesToHexString(byte[] bytes, int start, int end) {
            StringBuilder sb = new StringBuilder();
            for (int i = start; i < end; i++) {
                sb.Append(byteToHex(bytes[i])).Append(i < end - 1 ? " " : "");
            }
            return sb.ToString();
        }

        public static string formatLogMsg(string msg) {
            return msg + "\r\n";
        }
    }

    public class HF {
        public enum STATUS {
            SUCCESS = 0
        }
    }

    /// <summary>
    /// A combo box entry that shows its text and carries a byte value.
    /// </summary>
    public class ComboxItem {
        public string Text;
        public byte Values;

        public ComboxItem(string text, byte values) {
            Text = text;
            Values = values;
        }

        public override string ToString() {
            return Text;
        }
    }

    /// <summary>
    /// A combo box entry for a networked reader: its IP as text and the settings it sent.
    /// </summary>
    public class ComboxItemValue {
        public string Text;
        public SEC.CFGBody Values;

        public ComboxItemValue(string text, SEC.CFGBody values) {
            Text = text;
            Values = values;
        }

        public override string ToString() {
            return Text;
        }
    }
}
