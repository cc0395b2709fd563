/*
 * Shows a reader's MAC and IPv4 address from a settings block. When MODIFY is clicked, it sends
 * the block back over the given udp link with the edited address and then closes. The settings
 * arrive as a struct copy, so assigning a new LocalIP array here leaves the caller's copy
 * unchanged.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace HF_Reader
{
    /// <summary>
    /// Changes the IP address of a reader found by the UDP search. The changed settings go back
    /// through the same udp link as "SETI" followed by the CFGBody bytes; the reader named by the
    /// MAC takes the new address.
    /// </summary>
    public class Ipmodify : Form
    {
        private UDP udp;
        private SEC.CFGBody cfg;
        private Label label1;
        private TextBox tbMac;
        private Label label2;
        private TextBox tbIP;
        private Button btnModify;

        public Ipmodify(UDP udp, SEC.CFGBody cfg)
        {
            this.udp = udp;
            this.cfg = cfg;
            InitializeComponent();
            // Each MAC byte is formatted by Util.byteToHex and joined with colons, while the four
            // address bytes are written in decimal and joined with dots.
            this.tbMac.Text = string.Join(":", cfg.MAC.Select(b => Util.byteToHex(b)));
            this.tbIP.Text = string.Join(".", cfg.LocalIP);
        }

        private void btnModify_Click(object sender, EventArgs e)
        {
            // Every dot-separated part must parse as a byte from 0 to 255; otherwise byte.Parse
            // throws before anything is sent.
            cfg.LocalIP = tbIP.Text.Split('.').Select(byte.Parse).ToArray();
            // With the 10-byte packed CFGBody the packet is 14 bytes: the four ASCII bytes of
            // SETI, then six MAC bytes and four address bytes.
            byte[] packet = Encoding.ASCII.GetBytes("SETI").Concat(SEC.StructToBytes(cfg)).ToArray();
            udp.Send(packet, packet.Length);
            Close();
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.tbMac = new TextBox();
            this.label2 = new Label();
            this.tbIP = new TextBox();
            this.btnModify = new Button();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(20, 23);
            this.label1.Name = "label1";
            this.label1.Text = "MAC";
            this.tbMac.Location = new Point(80, 20);
            this.tbMac.Name = "tbMac";
            this.tbMac.ReadOnly = true;
            this.tbMac.Size = new Size(160, 23);
            this.label2.AutoSize = true;
            this.label2.Location = new Point(20, 58);
            this.label2.Name = "label2";
            this.label2.Text = "IP";
            this.tbIP.Location = new Point(80, 55);
            this.tbIP.Name = "tbIP";
            this.tbIP.Size = new Size(160, 23);
            this.btnModify.Location = new Point(140, 95);
            this.btnModify.Name = "btnModify";
            this.btnModify.Size = new Size(100, 28);
            this.btnModify.Text = "MODIFY";
            this.btnModify.Click += new EventHandler(this.btnModify_Click);
            this.ClientSize = new Size(265, 140);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbMac);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbIP);
            this.Controls.Add(this.btnModify);
            this.Font = new Font("EurostileT", 10.5f);
            this.ForeColor = Color.FromArgb(57, 78, 136);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "Ipmodify";
            this.Text = "IP MODIFY";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
