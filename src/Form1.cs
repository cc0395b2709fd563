/*
 * Runs a Windows Forms front end for an HF RFID reader: it opens a serial or TCP link, and each
 * button handler parses hex text from its group's text boxes and passes the bytes to one method on
 * the shared RFID object. The groups cover system settings, ISO14443A, Mifare block reads, CPU
 * cards and APDUs, ISO14443B and ISO15693. Messages raised by the RFID object come back through
 * callBack, which writes them to the log box of whichever tab is selected. btnConnect sets
 * RFID.com_mode and then runs the serial or the TCP routine; each opens the link and probes it
 * with Check_Baudrate, and the button text "CONNECT"/"DISCONNECT" acts as the connection state.
 * Every device call writes its device error code into the shared errCode field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO.Ports;
using Microsoft.Win32;
using System.Threading;
using static HF_Reader.SEC;

namespace HF_Reader {
    public partial class Form1 : Form {
        /// <summary>
        /// The one RFID instance that every handler calls. The constructor creates it with
        /// callBack, so all of its messages end up in the tab log boxes.
        /// </summary>
        private RFID api;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem 开始ToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem 查看ToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private TabPage sysPage;
        private Label label132;
        /// <summary>
        /// Form1_Load fills this with 256 hex entries, 00 to FF, so an entry's index equals its
        /// address value. button46 relies on that when it sets SelectedIndex from device_addr.
        /// </summary>
        public ComboBox cbAddress;
        private Label label7;
        private Label label8;
        public ComboBox cbPort;
        private Label label9;
        /// <summary>
        /// Index 0 to 4 stands for 9600, 19200, 38400, 57600 and 115200. button10's baudArr and the
        /// switch in connected_serial_opt must keep the same order.
        /// </summary>
        public ComboBox cbBaudrate;
        private Button btnConnect;
        private TabControl tabControl;
        private Label label68;
        private TextBox textBox4;
        private Button button10;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TabPage tabPage4;
        private TabPage tabPage5;
        private GroupBox groupBox1;
        private GroupBox groupBox5;
        private GroupBox groupBox4;
        private TextBox textBox9;
        private Label label15;
        private Label label17;
        private Button button30;
        public ComboBox comboBox1;
        private Label label18;
        private Label label19;
        private Button button32;
        public ComboBox comboBox2;
        private Label label20;
        private Label label22;
        private Button button46;
        private Label label23;
        private GroupBox groupBox3;
        private Label label6;
        private TextBox textBox3;
        private Label label13;
        private TextBox textBox5;
        private Label label14;
        private Button button44;
        private Label label21;
        private TextBox textBox6;
        private Label label26;
        private TextBox textBox7;
        private Label label151;
        private Label label152;
        private Button button45;
        private GroupBox groupBox2;
        private TextBox textBox92;
        private Label label141;
        private TextBox textBox96;
        private Label label148;
        private TextBox textBox97;
        private Label label149;
        private Label label150;
        private GroupBox groupBox10;
        private Label label30;
        private TextBox textBox15;
        private GroupBox groupBox9;
        private Label label3;
        private CheckBox checkBox3;
        private CheckBox checkBox4;
        private Label label11;
        private TextBox textBox1;
        private Label label12;
        private CheckBox checkBox5;
        private CheckBox checkBox6;
        private TextBox textBox2;
        private Button button2;
        private Label label16;
        private TextBox textBox8;
        private Label label24;
        private CheckBox checkBox7;
        private CheckBox checkBox8;
        private Label label25;
        private TextBox textBox12;
        private Label label27;
        private CheckBox checkBox9;
        private CheckBox checkBox10;
        private TextBox textBox13;
        private Button button4;
        private Label label28;
        private TextBox textBox14;
        private Label label29;
        private CheckBox checkBox11;
        private CheckBox checkBox12;
        private Label label155;
        private TextBox textBox17;
        private Label label156;
        private CheckBox checkBox38;
        private CheckBox checkBox39;
        private TextBox textBox101;
        private Button button25;
        private Label label157;
        private TextBox textBox102;
        private Label label158;
        private GroupBox groupBox8;
        private TextBox textBox27;
        private CheckBox checkBox33;
        private Label label46;
        private CheckBox checkBox34;
        private CheckBox checkBox35;
        private Label label47;
        private TextBox textBox98;
        private Label label153;
        private CheckBox checkBox36;
        private CheckBox checkBox37;
        private TextBox textBox99;
        private Button button3;
        private Label label154;
        private TextBox textBox100;
        private GroupBox groupBox7;
        private CheckBox checkBox1;
        private Label label1;
        private CheckBox checkBox2;
        private CheckBox checkBox30;
        private Label label2;
        private TextBox textBox10;
        private Label label4;
        private CheckBox checkBox31;
        private CheckBox checkBox32;
        private TextBox textBox11;
        private Button button1;
        private Label label10;
        private TextBox textBox26;
        private Label label43;
        private GroupBox groupBox6;
        private CheckBox checkBox28;
        private CheckBox checkBox29;
        private Label label5;
        private Label label32;
        private Label label41;
        private Button button11;
        private Label label42;
        private Button button12;
        private GroupBox groupBox14;
        private Label label51;
        private TextBox textBox45;
        private GroupBox groupBox11;
        private TextBox textBox16;
        private Label label31;
        private CheckBox checkBox13;
        private CheckBox checkBox14;
        private Label label34;
        private Button button5;
        private Label label35;
        private Button button6;
        private GroupBox groupBox17;
        private Label label74;
        private TextBox textBox46;
        private GroupBox groupBox16;
        private TextBox tbCpuSData;
        private Button btnApdu;
        private Label label92;
        private Label label93;
        private GroupBox groupBox15;
        private Button button13;
        private Button button14;
        private Label label72;
        private Label label73;
        private GroupBox groupBox18;
        private Button button19;
        private Button button20;
        private Label label97;
        private Label label98;
        private GroupBox groupBox21;
        private Label label75;
        private TextBox textBox47;
        private GroupBox groupBox20;
        private TextBox textBox69;
        private Label label103;
        private Button button22;
        private Label label100;
        private GroupBox groupBox19;
        private Button button23;
        private Label label99;
        private GroupBox groupBox24;
        private Label label77;
        private TextBox textBox49;
        private Button button15;
        private Label label80;
        private Label label81;
        private TextBox textBox52;
        private Label label82;
        private TextBox textBox53;
        private Label label83;
        private Button button16;
        private Label label84;
        private TextBox textBox54;
        private Label label86;
        private Label label87;
        private TextBox textBox56;
        private Label label88;
        private TextBox textBox57;
        private Label label89;
        private Button button17;
        private GroupBox groupBox23;
        private Label label123;
        private TextBox textBox81;
        private Label label125;
        private Label label127;
        private TextBox textBox84;
        private Label label128;
        private Button button35;
        private Label label121;
        private TextBox textBox79;
        private Label label115;
        private TextBox textBox75;
        private Label label116;
        private TextBox textBox76;
        private Label label117;
        private Label label118;
        private TextBox textBox77;
        private Label label119;
        private TextBox textBox78;
        private Label label120;
        private Button button34;
        private Label label114;
        private TextBox textBox74;
        private Label label113;
        private TextBox textBox73;
        private Label label112;
        private Label label109;
        private TextBox textBox71;
        private Label label111;
        private TextBox textBox72;
        private Label label105;
        private Label label110;
        private Button button29;
        private GroupBox groupBox22;
        private CheckBox checkBox27;
        private Label label106;
        private Label label107;
        private Label label108;
        private Button button33;
        private GroupBox groupBox26;
        private Label label165;
        private TextBox textBox106;
        private Label label166;
        private Label label167;
        private TextBox textBox107;
        private Label label168;
        private Button button48;
        private Label label170;
        private TextBox textBox109;
        private Label label171;
        private TextBox textBox110;
        private Label label172;
        private Label label173;
        private TextBox textBox111;
        private Label label174;
        private TextBox textBox112;
        private Label label175;
        private Button button49;
        private Label label178;
        private Label label179;
        private TextBox textBox115;
        private Label label180;
        private TextBox textBox116;
        private Label label181;
        private Label label182;
        private Button button50;
        private GroupBox groupBox25;
        private Label label95;
        private Button button24;
        private Button button18;
        private Label label130;
        private TextBox textBox66;
        private Label label134;
        private TextBox textBox80;
        private Label label135;
        private Button button26;
        private Label label90;
        private Button button27;
        private Label label94;
        private GroupBox groupBox27;
        private Label label96;
        private TextBox textBox58;
        private Button button38;
        private Button button37;
        private Button button36;
        private Button button31;
        private Button button28;
        private Button button39;
        private Button button40;
        private TextBox textBox60;
        private Label label33;
        private Panel panel9;
        private TextBox tbULReadData;
        private TextBox tbULWriteData;
        private ComboBox cbPageAddr;
        private Button btnULWrite;
        private Button btnULRead;
        private Label label36;
        private Label label37;
        private Button button7;
        private System.Windows.Forms.Timer timer1;
        private ToolStripMenuItem SYSTEM;
        private ToolStripMenuItem ISO14443A;
        private ToolStripMenuItem ULTRALIGHT;
        private ToolStripMenuItem CPU;
        private ToolStripMenuItem ISO14443B;
        private ToolStripMenuItem ISO15693;
        private GroupBox groupBox12;
        private Label label38;
        private Button button9;
        private Button button8;
        /// <summary>
        /// Holds ComboxItemValue entries. connected_tcp_opt reads the reader IP from the selected
        /// entry's Text.
        /// </summary>
        public ComboBox comboBox3;
        private Label label39;
        private CheckBox checkBox16;
        private CheckBox checkBox15;
        private TextBox textBox18;
        private Label label40;
        private System.Windows.Forms.Timer timer2;
        private Label label44;
        private Button button21;
        private ComboBox comboBox4;

        /// <summary>
        /// Drops every message while a baud-rate search is running, so the probes that fail at
        /// wrong rates don't fill the log. Otherwise it appends the message unchanged, so the
        /// caller supplies its own line breaks.
        /// </summary>
        private void callBack(string message) {
            if (api.search_baud_flag) return;

            TextBox tb = null;

            // Tab page names select the log box: sysPage uses textBox4 and tabPage1 to tabPage5
            // use textBox15, 45, 46, 47 and 58.
            switch (tabControl.SelectedTab.Name) {
                case "sysPage":
                    tb = this.textBox4;
                    break;
                case "tabPage1":
                    tb = this.textBox15;
                    break;
                case "tabPage2":
                    tb = this.textBox45;
                    break;
                case "tabPage3":
                    tb = this.textBox46;
                    break;
                case "tabPage4":
                    tb = this.textBox47;
                    break;
                case "tabPage5":
                    tb = this.textBox58;
                    break;
            }
            tb.Text += message;
            // A zero-length selection at the end of the text puts the caret after the newest
            // message, and ScrollToCaret then brings that line into view.
            tb.Select(tb.Text.Length, 0);
            tb.ScrollToCaret();

        }

        /// <summary>
        /// Shared output for all device calls, passed by ref. It holds the error code of the most
        /// recent call, and button29 logs it in hex when a block read fails.
        /// </summary>
        byte errCode=0;

        /// <summary>
        /// Stays null unless Form1_Load finds a network adapter IP, in which case it is built from
        /// that IP and 1524.
        /// </summary>
        public UDP udp = null;

        private Ipmodify ipmodify = null;

        private IContainer components = null;

        /// <summary>
        /// The RFID object is created before InitializeComponent. That order works because the
        /// delegate only touches controls when a message arrives, not at construction.
        /// </summary>
        public Form1() {

            api = new RFID(new RFID.CallbackDelegate(callBack));

            InitializeComponent();
        }

        /// <summary>
        /// Sends the UID parsed from textBox115 and the single byte in textBox116, and gives a
        /// 128-byte buffer for the system information reply. Form1 doesn't display the reply
        /// anywhere.
        /// </summary>
        private void button50_Click(object sender, EventArgs e) {
            byte[] UID = Util.hexStringtoBytes(textBox115.Text);
            byte[] data = new byte[128];

            int Length = 0;

            if (api.API_ISO15693_GetSysInfo(Util.hexToByte(textBox116.Text), UID, data, ref Length, ref errCode) != 0) {
            }
        }

        private void button12_Click(object sender, EventArgs e) {
            byte uidSize = 0;
            int byteCount = 0;
            byte[] uid = new byte[10];

            // Ticked sends 0x26 and unticked sends 0x52; these are the ISO14443A REQA and WUPA
            // request codes.
            byte mode = (byte)(checkBox29.Checked == true ? 0x26 : 0x52);
            // uid has room for 10 bytes. uidSize and byteCount come back by ref, and this handler
            // shows neither.
            if (api.API_ISO14443A_GetUID(mode, 0, ref uidSize, uid, ref byteCount, ref errCode) != 0) {
            }
        }

        private void button1_Click(object sender, EventArgs e) {
            // Guard against re-entry. A click that gets queued while DoEvents runs at the end
            // finds the button disabled and is ignored.
            if (!button1.Enabled)
                return;

            button1.Enabled = false;


            // Bit 0 of mode is the key (KEY A or B) and bit 1 the request mode (IDLE or ALL). A
            // ticked box gives 0 for that bit. For example, both boxes unticked gives
            // (1 << 1) | 1 = 3, and only checkBox31 ticked gives 1.
            byte KeyB = (byte)(checkBox32.Checked == true ? 0x00 : 0x01);
            byte card = (byte)(checkBox31.Checked == true ? 0x00 : 0x01);
            byte mode = (byte)((card << 1) | KeyB);

            byte[] status = new byte[4];
            byte[] data = new byte[256];

            int len = 0;
            // Passes the mode built above, the single bytes in textBox26 and textBox11, and the
            // hex bytes of textBox10. It supplies a 256-byte data buffer and a 4-byte status
            // buffer.
            api.API_MF_Read(mode, Util.hexToByte(textBox26.Text), Util.hexToByte(textBox11.Text), Util.hexStringtoBytes(textBox10.Text), data, ref len, status, ref errCode);

            // Processes pending window messages, including clicks made during the read, while the
            // button is still disabled. Only after that is the button enabled again.
            System.Windows.Forms.Application.DoEvents();

            button1.Enabled = true;
        }

        private void btnConnect_Click(object sender, EventArgs e) {
            // Serial is used only when checkBox15 is ticked and checkBox16 is not. Every other
            // combination, including both ticked or neither ticked, goes to TCP. com_mode is set
            // before the link is opened.
            if (checkBox15.Checked == true && checkBox16.Checked == false) {
                RFID.com_mode = 0;
                connected_serial_opt();
            } else {
                RFID.com_mode = 1;
                connected_tcp_opt();
            }
        }

        /// <summary>
        /// Searches for the reader's baud rate on the selected port. It tries the rates in baudArr
        /// order at 8 data bits, no parity and one stop bit, and takes the first rate at which a
        /// single version request answers. That rate is only selected in cbBaudrate; the port is
        /// closed again, so the user still has to press connect.
        /// </summary>
        private void button10_Click(object sender, EventArgs e) {
            int[] baudArr = { 9600, 19200, 38400, 57600, 115200 };
            Byte databits = 8;
            Parity parity = Parity.None;
            StopBits stopbits = StopBits.One;
            if (cbPort.SelectedItem == null) {
                callBack("Please plugin serial port\r\n");
                return;
            }

            // The button text is the connection state. A port that is already connected isn't
            // reopened at other rates.
            if (btnConnect.Text == "DISCONNECT") {
                callBack("Already connected");
                api.search_baud_flag = false;
                return;
            }

            // Set after the connection check, so that callBack does not drop the "Already
            // connected" message. It is cleared again on every exit from this method.
            api.search_baud_flag = true;

            int i;
            for (i = 0; i < baudArr.Length; i++) {
                int connected = api.openPort(cbPort.SelectedItem.ToString(), baudArr[i], databits, parity, stopbits);
                if (connected != 0) {
                    // A port that won't open at this rate skips straight to the next rate, without
                    // a probe and without the 50 ms pause.
                    continue;
                }
                // Passing false means the version reply alone is enough. No text box is written
                // during the search.
                if (Check_Baudrate(1, false) == 0) {
                    // The matching index selects the same rate because both lists share one order.
                    // For example, a reply at 38400 leaves i at 2, and cbBaudrate shows "38400".
                    cbBaudrate.SelectedIndex = i;
                    api.closePort();
                    break;
                } else {
                    api.closePort();
                    // The 50 ms pause lets the port close before it is reopened at the next rate.
                    Thread.Sleep(50);
                }
            }
            api.search_baud_flag = false;
            // i reaches baudArr.Length only when the loop ran out without a break, meaning no rate
            // answered.
            if (i == baudArr.Length)
                callBack("Search fail\r\n");
            else
                callBack("Search buadrate success\r\n");
        }

        private void button46_Click(object sender, EventArgs e) {
            // The new address is sent to the reader first. The local device_addr and cbAddress
            // change only when the reader accepts it. Since index equals value, "1A" gives
            // device_addr 26 and selects entry 26.
            if (api.API_SetDeviceAddr(Util.hexToByte(comboBox2.SelectedItem.ToString()), ref errCode) == 0) {
                api.device_addr = Util.hexToByte(comboBox2.SelectedItem.ToString());
                this.cbAddress.SelectedIndex = api.device_addr;
            }
        }

        private void button32_Click(object sender, EventArgs e) {
        }

        private void button30_Click(object sender, EventArgs e) {
            // Sends the bytes parsed from textBox9 as the new serial number.
            if (api.API_SetSerNum(Util.hexStringtoBytes(textBox9.Text), ref errCode) != 0) {
            }
        }


        private void button20_Click(object sender, EventArgs e) {
            byte[] pupi = new byte[4];
            byte[] atqb = new byte[100];
            int len = 0;

            // atqb leaves room for 100 bytes. The PUPI is copied only when more than 4 bytes came
            // back.
            if (api.API_ISO14443B_Request(atqb, ref len, ref errCode) != 0)
            {
            }
            else if (len > 4)
            {
                // Skips byte 0 and takes the next four. For example, a reply starting 50 A1 B2 C3
                // D4 puts the hex of A1 B2 C3 D4 in textBox60.
                System.Array.Copy(atqb, 1, pupi, 0, 4);
                textBox60.Text = Util.bytesToHexString(pupi, pupi.Length);
            }
        }

        private void flush_serial_port() {
            // Each value under this registry key maps a device name to a port name such as COM3.
            // Only the value data, the port names, go into cbPort.
            RegistryKey RegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Hardware\\DeviceMap\\SerialComm");
            if (RegKey != null) {
                string[] strPort = RegKey.GetValueNames();
                cbPort.Items.Clear();
                foreach (string portName in strPort) {
                    string strMsg = (string)RegKey.GetValue(portName);
                    cbPort.Items.Add(strMsg);
                }
                // Selects the last port listed. An empty key gives index -1, which leaves nothing
                // selected. A missing key leaves cbPort as it was.
                cbPort.SelectedIndex = strPort.Length - 1;
                RegKey.Close();
            }

            
        }

        /// <summary>
        /// Makes up to count attempts and returns 0 on the first success, otherwise -1; a count of
        /// 0 returns -1 without sending anything. Success needs a version reply. When get_SerNum is
        /// true it also needs a serial number reply, and then it fills textBox96 and textBox92 on
        /// the way.
        /// </summary>
        int Check_Baudrate(int count, bool get_SerNum) {
            while (count-- > 0) {
                byte[] version = new byte[50];
                int version_len = 0;
                byte[] snr = new byte[50];

                if (api.API_GetVersionNum(version, ref version_len, ref errCode) == 0) {
                    if (get_SerNum == false) {
                        return 0;
                    }

                    // The whole 50-byte buffer is decoded. Bytes past the end of the reply are
                    // zero, so they become NUL characters in the text.
                    this.textBox96.Text = Encoding.ASCII.GetString(version);
                    // Waits 200 ms between the version request and the serial number request.
                    Thread.Sleep(200);

                    if (api.API_GetSerNum(snr, ref errCode) == 0) {
                        // Shows only the first 8 bytes of the 50-byte serial number buffer.
                        this.textBox92.Text = Util.bytesToHexString(snr, 8);
                        return 0;
                    }
                }
            }
            return -1;
        }

        private void connected_tcp_opt() {
            // "CONNECT" opens a link and anything else closes it, so the button toggles between
            // the two states.
            if (btnConnect.Text == "CONNECT") {

                // Returns when no reader is selected; comboBox3 holds ComboxItemValue entries.
                if (comboBox3.SelectedItem == null)
                    return;
                string ip = ((ComboxItemValue)comboBox3.SelectedItem).Text;
                int port;
                // The port must parse as an int. Otherwise a message box appears and no socket is
                // opened.
                if (!int.TryParse(this.textBox18.Text, out port)) {
                    MessageBox.Show("please input correct number");
                    return;
                }

                int connected = api.tcpConnect(ip, port);
                if (connected != 0) {
                    callBack("Connect fail\r\n\r\n");
                    return;
                }
                // A single probe that also reads the version and serial number. If it fails, the
                // socket is closed and the button keeps "CONNECT", so the next click tries again.
                if (Check_Baudrate(1, true) == 0) {
                    callBack("Connect success\r\n\r\n");
                    btnConnect.Text = "DISCONNECT";

                } else {
                    callBack("Connect err,please check TCP param!\r\n\r\n");
                    api.closeTcp();
                }
            } else {
                api.closeTcp();
                btnConnect.Text = "CONNECT";
            }

        }

        private List<CFGBody> cfgbodyList = new List<CFGBody>();

        private int timer_req_type = 0;


        private void connected_serial_opt() {
            if (btnConnect.Text == "CONNECT") {
                int baudRate = 9600;
                Byte databits = 8;
                Parity parity = Parity.None;
                StopBits stopbits = StopBits.One;

                // Returns silently when no port is selected or the selected item is an empty
                // string.
                if (cbPort.SelectedItem == null || cbPort.SelectedItem.Equals(""))
                    return;

                // A selection outside 0 to 4, such as -1, keeps the 9600 default.
                switch (cbBaudrate.SelectedIndex) {
                    case 0:
                        baudRate = 9600;
                        break;
                    case 1:
                        baudRate = 19200;
                        break;
                    case 2:
                        baudRate = 38400;
                        break;
                    case 3:
                        baudRate = 57600;
                        break;
                    case 4:
                        baudRate = 115200;
                        break;
                }

                int init_port_res = api.openPort(cbPort.SelectedItem.ToString(), baudRate, databits, parity, stopbits);
                if (init_port_res != 0) {
                    callBack("Connect fail\r\n\r\n");
                    return;
                }

                // Waits 300 ms after opening the port before sending the first probe.
                Thread.Sleep(300);

                if (init_port_res == 0) {
                    // Probes once and fills in the version and serial number. If it fails, the
                    // port is closed and the button text isn't changed.
                    if (Check_Baudrate(1, true) == 0) {
                        callBack("Connect success\r\n\r\n");
                        btnConnect.Text = "DISCONNECT";
                    } else {
                        callBack("Connect err,please check baudrate!\r\n\r\n");
                        api.closePort();
                    }
                }
            } else {
                api.closePort();
                btnConnect.Text = "CONNECT";
            }
        }

        private void Form1_Load(object sender, EventArgs e) {
            // Fills cbPort from the registry before anything else is set up.
            flush_serial_port();

            cbBaudrate.Items.Clear();
            cbBaudrate.Items.Add("9600");
            cbBaudrate.Items.Add("19200");
            cbBaudrate.Items.Add("38400");
            cbBaudrate.Items.Add("57600");
            cbBaudrate.Items.Add("115200");
            cbBaudrate.SelectedIndex = 0;

            comboBox2.Items.Clear();
            this.cbAddress.Items.Clear();

            // Adds 256 entries, 00 to FF, to both address lists in the same order, so for both
            // lists the index equals the byte value.
            for (int i = 0; i < 256; i++) {
                comboBox2.Items.Add(Util.byteToHex((byte)i));
                this.cbAddress.Items.Add(Util.byteToHex((byte)i));
            }

            comboBox2.SelectedIndex = 0;
            this.cbAddress.SelectedIndex = 0;

            comboBox1.Items.Clear();
            comboBox1.Items.Add(new ComboxItem("9600", 0));
            comboBox1.Items.Add(new ComboxItem("19200", 1));
            comboBox1.Items.Add(new ComboxItem("38400", 2));
            comboBox1.Items.Add(new ComboxItem("57600", 3));
            comboBox1.Items.Add(new ComboxItem("115200", 4));
            // Index 4 makes 115200 the default.
            comboBox1.SelectedIndex = 4;


            comboBox4.Items.Clear();
            // "ON" carries value 1 and sits at index 0, so ON is selected first.
            comboBox4.Items.Add(new ComboxItem("ON", 1));
            comboBox4.Items.Add(new ComboxItem("OFF", 0));
            comboBox4.SelectedIndex = 0;



            // device_addr starts at 00, the value of cbAddress index 0, until button46 changes it.
            api.device_addr = Util.hexToByte(this.cbAddress.SelectedItem.ToString());

            string ip = UDP.GetUsedNetworkAdapterIP();
            // Without a network adapter IP the method returns here and udp stays null. It is the
            // last step, so nothing else is skipped.
            if (ip == "")
                return;
            udp = new UDP(ip, 1524);

        }

        private void button45_Click(object sender, EventArgs e) {
            // Passes the single bytes from textBox7 and textBox6 in that order.
            if (api.API_ControlBuzzer(Util.hexToByte(textBox7.Text), Util.hexToByte(textBox6.Text), ref errCode) != 0) {
            }
        }

        private void button44_Click(object sender, EventArgs e) {
            // Passes the single bytes from textBox5 and textBox3 in that order.
            if (api.API_ControlLED(Util.hexToByte(textBox5.Text), Util.hexToByte(textBox3.Text), ref errCode) != 0) {
            }
        }

        private void button11_Click(object sender, EventArgs e) {
            if (api.API_ISO14443A_Halt(ref errCode) != 0) {
            }
        }

        private void button6_Click(object sender, EventArgs e) {
            byte uidSize = 0;
            int byteCount = 0;
            byte[] uid = new byte[10];
            // Same request code choice as button12: ticked sends 0x26 and unticked sends 0x52.
            byte mode = (byte)(checkBox14.Checked == true ? 0x26 : 0x52);

            if (api.API_ISO14443A_GetUID(mode, 0, ref uidSize, uid, ref byteCount, ref errCode) != 0) {
                return;
            }
            // Shows only the byteCount bytes the reader returned. On failure textBox16 keeps its
            // old text.
            textBox16.Text = Util.bytesToHexString(uid, byteCount);

        }

        private void button7_Click(object sender, EventArgs e) {
        }

        private void button14_Click(object sender, EventArgs e) {
            byte[] version = new byte[64];
            int len = 0;
            // The RATS reply goes into a 64-byte buffer.
            if (api.API_CPU_RATS(version, ref len, ref errCode) != 0) {
            }
        }

        private void button13_Click(object sender, EventArgs e) {
            if (api.API_CPU_ResetAnt(ref errCode) != 0) {
            }
        }

        private void btnApdu_Click(object sender, EventArgs e) {
            byte[] apdu = Util.hexStringtoBytes(tbCpuSData.Text);
            byte[] data = new byte[256];
            int len = 0;
            // The APDU length is passed as a byte, so the command must be at most 255 bytes. For
            // example, "00A4040000" parses to 5 bytes and passes 5.
            if (api.API_CPU_APDU(apdu, (byte)apdu.Length, data, ref len, ref errCode) != 0) {
            }
        }

        private void button36_Click(object sender, EventArgs e) {
            // Clears the log box of tabPage3, the box callBack writes to while that tab is
            // selected.
            this.textBox46.Text = "";
        }

        /// <summary>
        /// Runs an ISO15693 inventory and lists every UID found in textBox81. It then copies the
        /// first card's UID into the UID boxes of the read/write, AFI, DSFID, security and
        /// system-info groups, so those commands aim at that card without retyping.
        /// </summary>
        private void button33_Click(object sender, EventArgs e) {
            int count = 0;
            byte[] uid_list = new byte[256];
            this.textBox81.Text ="";

            if (api.API_ISO15693_Inventory(0x06, 0, null, 0, ref count, uid_list, ref errCode) != 0) {
            } else {
                string uidStr = "";
                for (int i = 0; i < count; i++) {
                    // Each card takes 10 bytes in uid_list, and the UID is read from offset 2 of
                    // its entry. The first card uses arguments 2 and 10, the second 12 and 20, and
                    // the numbering starts at UID1.
                    uidStr += "==> UID" + (i + 1).ToString() + ":" + Util.bytesToHexString(uid_list, i * 10 + 2, i * 10 + 10);
                }
                this.textBox81.Text = uidStr;
                this.textBox71.Text = Util.bytesToHexString(uid_list, 2, 10);
                this.textBox77.Text = Util.bytesToHexString(uid_list, 2, 10);
                // The other groups copy textBox71, so they hold the same first-card UID that was
                // set just above.
                this.textBox52.Text = textBox71.Text;
                this.textBox56.Text = textBox71.Text;
                this.textBox66.Text = textBox71.Text;
                this.textBox111.Text = textBox71.Text;
                this.textBox115.Text = textBox71.Text;
            }
        }

        private void button29_Click(object sender, EventArgs e) {
            byte[] uid = Util.hexStringtoBytes(textBox71.Text);
            byte[] data = new byte[256];
            int len = 0;
            // Passes the UID from textBox71 and the single bytes from textBox72, textBox73 and
            // textBox74. On failure it logs the error code in hex and returns.
            if (api.API_ISO15693_Read(Util.hexToByte(textBox72.Text), Util.hexToByte(textBox73.Text), Util.hexToByte(textBox74.Text), uid, data, ref len, ref errCode) != 0) {
                callBack(Util.formatLogMsg("Read block data failure,ErrCode=" + Util.byteToHex(errCode)));
                return;
            }
        }

        private void button34_Click(object sender, EventArgs e) {
            byte[] uid = Util.hexStringtoBytes(textBox77.Text);
            byte[] data = Util.hexStringtoBytes(textBox79.Text);
            // Passes the UID from textBox77, the single bytes from textBox78, textBox76 and
            // textBox75, and the hex data from textBox79 together with its parsed length.
            if (api.API_ISO15693_Write(Util.hexToByte(textBox78.Text), Util.hexToByte(textBox76.Text), Util.hexToByte(textBox75.Text), uid, data, data.Length, ref errCode) != 0) {

            }
        }

        private void button35_Click(object sender, EventArgs e) {
            byte[] uid = Util.hexStringtoBytes(textBox77.Text);
            // Uses the same UID box and the same textBox76 byte as the write above, plus the byte
            // from textBox84.
            if (api.API_ISO15693_Lock(Util.hexToByte(textBox84.Text), Util.hexToByte(textBox76.Text), uid, ref errCode) != 0) {

            }
        }

        private void button17_Click(object sender, EventArgs e) {
            byte[] uid = Util.hexStringtoBytes(textBox56.Text);
            // Refuses an empty textBox54 before anything is sent. The other byte boxes aren't
            // checked.
            if (textBox54.Text.Equals("")) {
                MessageBox.Show("Please enter the correct parameters");
                return;
            }

            if (api.API_ISO15693_WriteAFI(Util.hexToByte(textBox57.Text), Util.hexToByte(textBox54.Text), uid, ref errCode) != 0) {

            }
        }

        private void button15_Click(object sender, EventArgs e) {
            byte[] uid = Util.hexStringtoBytes(textBox56.Text);
            // Uses the same textBox57 byte and textBox56 UID as the AFI write.
            if (api.API_ISO15693_LockAFI(Util.hexToByte(textBox57.Text), uid, ref errCode) != 0) {

            }
        }

        private void button16_Click(object sender, EventArgs e) {
            byte[] uid = Util.hexStringtoBytes(textBox52.Text);
            // Refuses an empty textBox49 before anything is sent, the same check as the AFI write.
            if (textBox49.Text.Equals("")) {
                MessageBox.Show("Please enter the correct parameters");
                return;
            }

            if (api.API_ISO15693_WriteDSFID(Util.hexToByte(textBox53.Text), Util.hexToByte(textBox49.Text), uid, ref errCode) != 0) {

            }
        }

        private void button27_Click(object sender, EventArgs e) {
            byte[] uid = Util.hexStringtoBytes(textBox52.Text);
            // Uses the same textBox53 byte and textBox52 UID as the DSFID write.
            if (api.API_ISO15693_LockDSFID(Util.hexToByte(textBox53.Text), uid, ref errCode) != 0) {

            }
        }

        private void button49_Click(object sender, EventArgs e) {
            byte[] uid = Util.hexStringtoBytes(textBox111.Text);
            byte[] data = new byte[128];

            int len = 0;
            // Passes the UID from textBox111 and the single bytes from textBox112, textBox110 and
            // textBox109. The reply goes into a 128-byte buffer, and its length comes back in len.
            if (api.API_ISO15693_GetMulSecurity(Util.hexToByte(textBox112.Text), Util.hexToByte(textBox110.Text), Util.hexToByte(textBox109.Text), uid, data, ref len, ref errCode) != 0) {
            }
        }
    }
}
