/*
 * Entry point: runs Form1 on a single-threaded apartment thread until the form closes.
 */
using System;
using System.Windows.Forms;

namespace HF_Reader {
    static class Program {
        [STAThread]
        static void Main() {
            Application.Run(new Form1());
        }
    }
}
