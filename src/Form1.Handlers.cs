/*
 * Event handlers for the reader's main form. Most buttons read hex text from text boxes, convert
 * it with Util, and pass the bytes to one `api` call for ISO15693, ISO14443 A/B, MIFARE,
 * Ultralight or device settings. Each call's status lands in the shared errCode field, and reply
 * buffers are mostly not shown here. Many pairs of check boxes are kept as opposites by handlers
 * that set each other. timer1 repeats one of three actions chosen by the timer_req_type field,
 * which three check boxes set. A device search runs over `udp`: button9 sends a request and starts
 * a background receive loop that fills cfgbodyList, and timer2 later copies that list into
 * comboBox3.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Management;
using System.Text;


namespace HF_Reader
{
    public partial class Form1 : Form
    {
        ///////////////////////////////////////////////15693-layer3//////////////////////////////////////
        private void button48_Click(object sender, EventArgs e)
        {
            // The raw ISO15693 command comes from textBox106 as hex, and the length sent defaults
            // to its byte count.
            byte[] bCmd = Util.hexStringtoBytes(textBox106.Text);
            byte[] bOut = new byte[128];
            int iOutLen = 0;

            // The byte cast keeps only the low 8 bits of the array length, so a 300-byte command
            // would give a length of 44.
            byte Cmdlen = (byte)bCmd.Length;
            // A non-empty textBox107 replaces the computed length with its own hex byte, so the
            // length sent can differ from bCmd.Length.
            if (textBox107.Text != "")
            {
                Cmdlen = Util.hexToByte(textBox107.Text);

            }

            // The reply is written into the 128-byte bOut, and iOutLen receives its length.
            if (api.API_ISO15693_TransCmd(bCmd, Cmdlen, bOut, ref iOutLen, ref errCode) != (byte)HF.STATUS.SUCCESS)
            {
            }
        }

        ///////////////////////////////////////////////TYPE B//////////////////////////////////////
        private void button19_Click(object sender, EventArgs e)
        {
            int iCardNum = 0;
            // Passing null for the card buffer means only the card count comes back, in iCardNum.
            if (api.API_ISO14443B_AnticollB(null, ref iCardNum, ref errCode) != (byte)HF.STATUS.SUCCESS)
            {
            }
        }

        //////B RST/////
        private void button40_Click(object sender, EventArgs e)
        {
            byte[] outbuff = new byte[100];
            int outLen = 0;
            // The textBox60 hex bytes are sent with ATTRIB; the HALT handler below reads the same
            // box.
            if (api.API_ISO14443B_Attrib(Util.hexStringtoBytes(textBox60.Text), outbuff, ref outLen, ref errCode) != (byte)HF.STATUS.SUCCESS)
            {
            }
        }

        private void button23_Click(object sender, EventArgs e)
        {
            byte[] outbuff = new byte[100];
            int outLen = 0;

            if (api.API_ISO14443B_RST(outbuff, ref outLen, ref errCode) != (byte)HF.STATUS.SUCCESS)
            {
            }
        }

        //////B HALT///////
        private void button39_Click(object sender, EventArgs e)
        {
            byte[] outbuff = new byte[100];
            int outLen = 0;

            if (api.API_ISO14443B_HALT(Util.hexStringtoBytes(textBox60.Text), outbuff, ref outLen, ref errCode) != (byte)HF.STATUS.SUCCESS)
            {
            }
        }

        ///////send///////
        private void button22_Click(object sender, EventArgs e)
        {

            byte[] outbuff = new byte[100];
            int outLen = 0;

            List<byte> sendData = new List<byte>();
            // The frame is a one-byte length followed by the data. For example, "0102A3" gives 3
            // bytes and is sent as 03 01 02 A3.
            byte len = (byte)Util.hexStringtoBytes(textBox69.Text).Length;
            sendData.Add(len);
            sendData.AddRange(Util.hexStringtoBytes(textBox69.Text));

            if (api.API_ISO14443B_Transfer_Command(sendData.ToArray(), outbuff, ref outLen, ref errCode) != (byte)HF.STATUS.SUCCESS)
            {
            }
        }

        private void button31_Click(object sender, EventArgs e)
        {
            textBox47.Text = "";
        }

        ///////////////////////////////////////////////MIFARE/////////////////////////////////////////////
        ///////INIT///////
        private void button25_Click(object sender, EventArgs e)
        {
            //mode
            byte KeyB = (byte)(checkBox39.Checked == true ? 0 : 1);
            byte card = (byte)(checkBox38.Checked == true ? 0 : 1);
            // Bit 0 comes from the KeyB box and bit 1 from the card box, and a ticked box gives 0.
            // Neither ticked gives 3 (binary 11), both ticked give 0, and only the KeyB box ticked
            // gives 2.
            byte mode = (byte)((card << 1) | KeyB);

            byte[] uid = new byte[4];
            // The mode byte is passed first, then a single byte parsed from textBox102, then the
            // hex byte strings from textBox17 and textBox101; the uid array receives 4 bytes.
            api.API_MF_InitVal(mode, Util.hexToByte(textBox102.Text), Util.hexStringtoBytes(textBox17.Text), Util.hexStringtoBytes(textBox101.Text), uid, ref errCode);
        }

        ///////INC///////////
        private void button4_Click(object sender, EventArgs e)
        {
            //mode
            byte KeyB = (byte)(checkBox10.Checked == true ? 0 : 1);
            byte card = (byte)(checkBox9.Checked == true ? 0 : 1);
            byte mode = (byte)((card << 1) | KeyB);

            byte[] uid = new byte[4];
            byte[] curValue = new byte[64];
            // This follows the same argument pattern as INIT, with curValue as a 64-byte receive
            // buffer.
            api.API_MF_Inc(mode, Util.hexToByte(textBox14.Text), Util.hexStringtoBytes(textBox12.Text), Util.hexStringtoBytes(textBox13.Text), uid, curValue, ref errCode);
        }

        ///////DEC////////
        private void button2_Click(object sender, EventArgs e)
        {
            //mode
            byte KeyB = (byte)(checkBox6.Checked == true ? 0 : 1);
            byte card = (byte)(checkBox5.Checked == true ? 0 : 1);
            byte mode = (byte)((card << 1) | KeyB);

            byte[] uid = new byte[4];
            byte[] curValue = new byte[64];
            api.API_MF_Dec(mode, Util.hexToByte(textBox8.Text), Util.hexStringtoBytes(textBox1.Text), Util.hexStringtoBytes(textBox2.Text), uid, curValue, ref errCode);
        }

        ///////write////////
        private void button3_Click(object sender, EventArgs e)
        {
            // timer1 can call this handler directly when timer_req_type is 2. The disabled button
            // marks a write still in progress, so such a call returns without starting another
            // one.
            if (button3.Enabled == false)
            {
                return;
            }

            button3.Enabled = false;
            //mode
            byte KeyB = (byte)(checkBox37.Checked == true ? 0 : 1);
            byte card = (byte)(checkBox36.Checked == true ? 0 : 1);
            byte mode = (byte)((card << 1) | KeyB);

            byte[] uid = new byte[4];
            // The whole parsed array is sent, and its length is passed as the data count.
            byte[] wdatalist = Util.hexStringtoBytes(textBox27.Text);
            api.API_MF_Write(mode, Util.hexToByte(textBox100.Text), Util.hexToByte(textBox99.Text), Util.hexStringtoBytes(textBox98.Text), wdatalist, wdatalist.Length, uid, ref errCode);
            // DoEvents processes pending messages, which can include timer ticks, before the
            // button is enabled again. This is why the Enabled check at the top is needed.
            Application.DoEvents();
            button3.Enabled = true;
        }

        ///////////////////////////////////////////////TYPE A/////////////////////////////////////////////
        //////Inventory-A////
        private void button38_Click(object sender, EventArgs e)
        {
            textBox15.Text = "";
        }

        ///////halt///////
        private void button5_Click(object sender, EventArgs e)
        {
            if (api.API_ISO14443A_Halt(ref errCode) != (byte)HF.STATUS.SUCCESS)
            {
            }
        }
        ///////clear send/////
        private void button37_Click(object sender, EventArgs e)
        {
            textBox45.Text = "";
        }
        ///////////////////////////////Ultralight////////////////////
        ///////Read////
        private void btnULRead_Click(object sender, EventArgs e)
        {
            byte[] sendData = new byte[4];
            // The output box is cleared first so a failed read leaves it empty rather than showing
            // old data.
            tbULReadData.Text = "";
            // The page number is the hex text in cbPageAddr, which is filled with one entry per
            // value 0-255 when tabPage2 is selected. Four bytes are read into sendData.
            if (api.API_UL_Read(0, Util.hexToByte(cbPageAddr.Text), sendData, ref errCode) == (byte)HF.STATUS.SUCCESS)
            {
                tbULReadData.Text = Util.bytesToHexString(sendData, sendData.Length);
            }
        }

        ///////Write////
        private void btnULWrite_Click(object sender, EventArgs e)
        {
            byte[] sendData = Util.hexStringtoBytes(tbULWriteData.Text);
            // Input shorter than 4 bytes is refused with a message through callBack. Longer input
            // is passed on unchanged.
            if (sendData.Length < 4)
            {
                callBack("write length is err\r\n");
                return;
            }
            if (api.API_UL_Write(0, Util.hexToByte(cbPageAddr.Text), sendData, ref errCode) != (byte)HF.STATUS.SUCCESS)
            {
            }
        }
        private void button32_Click_1(object sender, EventArgs e)
        {
            // The baud value is the Values field of the ComboxItem chosen in comboBox1.
            api.API_SetBaudrate(((ComboxItem)(comboBox1.SelectedItem)).Values, ref errCode);
        }

        private void button30_Click_1(object sender, EventArgs e)
        {
            // The hex text is trimmed before parsing.
            api.API_SetSerNum(Util.hexStringtoBytes(textBox9.Text.Trim()), ref errCode);
        }

        private void button7_Click_1(object sender, EventArgs e)
        {
            textBox4.Text = "";
        }

        /// <summary>
        /// Each pair of handlers sets the partner box to the opposite state. Setting Checked raises
        /// the partner's handler, which writes back the value the first box already has. The
        /// exchange stops there because a CheckBox raises CheckedChanged only when its value
        /// actually changes.
        /// </summary>
        private void checkBox29_CheckedChanged(object sender, EventArgs e)
        {
            checkBox28.Checked = !checkBox29.Checked;
        }

        private void checkBox28_CheckedChanged(object sender, EventArgs e)
        {
            checkBox29.Checked = !checkBox28.Checked;
        }

        private void checkBox30_CheckedChanged(object sender, EventArgs e)
        {
            checkBox32.Checked = !checkBox30.Checked;
        }

        private void checkBox32_CheckedChanged(object sender, EventArgs e)
        {
            checkBox30.Checked = !checkBox32.Checked;
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            checkBox31.Checked = !checkBox2.Checked;
        }

        private void checkBox31_CheckedChanged(object sender, EventArgs e)
        {
            checkBox2.Checked = !checkBox31.Checked;
        }

        private void checkBox35_CheckedChanged(object sender, EventArgs e)
        {
            checkBox37.Checked = !checkBox35.Checked;
        }

        private void checkBox37_CheckedChanged(object sender, EventArgs e)
        {
            checkBox35.Checked = !checkBox37.Checked;
        }

        private void checkBox34_CheckedChanged(object sender, EventArgs e)
        {
            checkBox36.Checked = !checkBox34.Checked;
        }

        private void checkBox36_CheckedChanged(object sender, EventArgs e)
        {
            checkBox34.Checked = !checkBox36.Checked;
        }


        private void checkBox39_CheckedChanged(object sender, EventArgs e)
        {
            checkBox12.Checked = !checkBox39.Checked;
        }

        private void checkBox12_CheckedChanged(object sender, EventArgs e)
        {
            checkBox39.Checked = !checkBox12.Checked;
        }

        private void checkBox11_CheckedChanged(object sender, EventArgs e)
        {
            checkBox38.Checked = !checkBox11.Checked;
        }

        private void checkBox38_CheckedChanged(object sender, EventArgs e)
        {
            checkBox11.Checked = !checkBox38.Checked;
        }

        private void checkBox8_CheckedChanged(object sender, EventArgs e)
        {
            checkBox10.Checked = !checkBox8.Checked;
        }

        private void checkBox7_CheckedChanged(object sender, EventArgs e)
        {
            checkBox9.Checked = !checkBox7.Checked;
        }

        private void checkBox9_CheckedChanged(object sender, EventArgs e)
        {
            checkBox7.Checked = !checkBox9.Checked;
        }

        private void checkBox4_CheckedChanged(object sender, EventArgs e)
        {
            checkBox6.Checked = !checkBox4.Checked;
        }

        private void checkBox6_CheckedChanged(object sender, EventArgs e)
        {
            checkBox4.Checked = !checkBox6.Checked;
        }

        private void checkBox5_CheckedChanged(object sender, EventArgs e)
        {
            checkBox3.Checked = !checkBox5.Checked;
        }

        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {
            checkBox5.Checked = !checkBox3.Checked;
        }

        /// <summary>
        /// This link goes one way only: checkBox13 sets checkBox14, and no handler here sets
        /// checkBox13 from checkBox14.
        /// </summary>
        private void checkBox13_CheckedChanged(object sender, EventArgs e)
        {
            checkBox14.Checked = !checkBox13.Checked;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // timer_req_type is a single field, so timer1 does exactly one of the three actions on
            // each tick.
            if (timer_req_type == 0)
            {
                //mode
                byte KeyB = (byte)(checkBox32.Checked == true ? 0 : 1);
                byte card = (byte)(checkBox31.Checked == true ? 0 : 1);
                // The mode is built as in the MIFARE handlers, here from checkBox32 (bit 0) and
                // checkBox31 (bit 1).
                byte mode = (byte)((card << 1) | KeyB);

                byte[] uid = new byte[4];
                byte[] data = new byte[64];
                int outLen = 0;
                // A nonzero status ends the tick early; the data and outLen are filled by the
                // read.
                if (api.API_MF_Read(mode, Util.hexToByte(textBox26.Text), Util.hexToByte(textBox11.Text), Util.hexStringtoBytes(textBox10.Text), data, ref outLen, uid, ref errCode) != 0)
                {
                    return;
                }

            }
            else if (timer_req_type == 1)
            {
                int num = 0;
                byte[] uidlist = new byte[256];

                textBox81.Text = "";
                if (api.API_ISO15693_Inventory(6, 0, null, 0, ref num, uidlist, ref errCode) != 0)
                {
                    return;
                }

                string resp = "";
                for (int i = 0; i < num; i++)
                {
                    // The reply holds one 10-byte record per card, and the UID is taken from
                    // offsets i*10+2 to i*10+10. For example, the second card (i = 1) uses offsets
                    // 12 to 20.
                    resp += "==> UID" + (i + 1).ToString() + ":" + Util.bytesToHexString(uidlist, i * 10 + 2, i * 10 + 10);
                }

                // Every UID found is listed, and only the first card's UID goes to the UID fields.
                textBox81.Text = resp;
                textBox71.Text = Util.bytesToHexString(uidlist, 2, 10);
                textBox77.Text = Util.bytesToHexString(uidlist, 2, 10);

                // The first card's UID is copied into the UID boxes of other ISO15693 commands.
                // textBox66 feeds StayQuiet, Select and ResetToReady, so polling keeps those
                // commands aimed at the latest first card.
                textBox52.Text = textBox71.Text;
                textBox56.Text = textBox71.Text;
                textBox66.Text = textBox71.Text;
                textBox111.Text = textBox71.Text;
                textBox115.Text = textBox71.Text;

            }
            else if (timer_req_type == 2)
            {
                // Calling the write handler reuses its Enabled guard, so a tick that comes while a
                // write is still running does nothing.
                button3_Click(sender, e);
            }

        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // checkBox1 and checkBox33 exclude each other because both use timer1. checkBox33 is
            // unticked first, so its handler cannot stop the timer that this one starts.
            if (checkBox1.Checked) checkBox33.Checked = false;
            // Unticking checkBox1 stops timer1 whatever mode is active, because timer1 is shared
            // by all three modes.
            timer_req_type = 0;
            timer1.Enabled = checkBox1.Checked;
        }

        private void checkBox27_CheckedChanged(object sender, EventArgs e)
        {
            // Unlike checkBox1 and checkBox33, this box does not untick the other two. The box
            // changed last decides the mode, and unticking any of them stops the timer.
            timer_req_type = 1;
            timer1.Enabled = checkBox27.Checked;
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControl.SelectedTab.Name != "InfoPage")
            {
                switch (tabControl.SelectedTab.Name)
                {
                    case "sysPage":
                        break;
                    case "tabPage1":
                        break;
                    case "tabPage2":
                        // The page list is rebuilt each time tabPage2 is selected. Setting index 0
                        // moves the page back to 0 every time the tab is entered.
                        cbPageAddr.Items.Clear();
                        for (int i = 0; i < 256; i++)
                        {
                            cbPageAddr.Items.Add(Util.byteToHex((byte)i));
                        }
                        cbPageAddr.SelectedIndex = 0;
                        break;
                    case "tabPage3":
                        break;
                    case "tabPage4":
                        break;
                    case "tabPage5":
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// EXIT closes the window; each item of the VIEW menu selects the tab at its own position.
        /// </summary>
        private void menuItem_Click(object sender, EventArgs e)
        {
            // Any sender other than exitToolStripMenuItem is treated as an item of the 查看 menu.
            if (sender == exitToolStripMenuItem)
                Close();
            else
                tabControl.SelectedIndex = 查看ToolStripMenuItem.DropDownItems.IndexOf((ToolStripItem)sender);
        }

        private void groupBox9_Enter(object sender, EventArgs e)
        {

        }

        private void panel9_Paint(object sender, PaintEventArgs e)
        {

        }

        private void checkBox10_CheckedChanged(object sender, EventArgs e)
        {
            checkBox8.Checked = !checkBox10.Checked;
        }

        private void checkBox33_CheckedChanged(object sender, EventArgs e)
        {
            // checkBox1 is unticked before the timer is set, so its handler cannot turn off the
            // timer this box turns on.
            if (checkBox33.Checked) checkBox1.Checked = false;
            timer_req_type = 2;
            timer1.Enabled = checkBox33.Checked;
        }

        private void button28_Click(object sender, EventArgs e)
        {
            textBox58.Text = "";
        }

        private void button26_Click(object sender, EventArgs e)
        {
            byte[] uid = Util.hexStringtoBytes(textBox66.Text);
            // The UID must parse to exactly 8 bytes. The hex byte in textBox80 is passed as the
            // first argument.
            if (uid.Length != 8)
            {
                MessageBox.Show("Please enter the correct parameters");
                return;
            }

            if (api.API_ISO15693_StayQuiet(Util.hexToByte(textBox80.Text), uid, ref errCode) != (byte)HF.STATUS.SUCCESS)
            {
            }
        }


        private void button18_Click(object sender, EventArgs e)
        {
            byte[] uid = Util.hexStringtoBytes(textBox66.Text);
            if (uid.Length != 8)
            {
                MessageBox.Show("Please enter the correct parameters");
                return;
            }

            if (api.API_ISO15693_Select(Util.hexToByte(textBox80.Text), uid, ref errCode) != (byte)HF.STATUS.SUCCESS)
            {
            }
        }

        private void button24_Click(object sender, EventArgs e)
        {
            // Unlike StayQuiet and Select, ResetToReady sends the UID without checking its length.
            byte[] uid = Util.hexStringtoBytes(textBox66.Text);

            if (api.API_ISO15693_ResetToReady(Util.hexToByte(textBox80.Text), uid, ref errCode) != (byte)HF.STATUS.SUCCESS)
            {
            }
        }

        private void sysPage_Click(object sender, EventArgs e)
        {

        }

        private void cbAddress_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The device address used by later api calls comes from the chosen item's text, parsed
            // as a hex byte.
            api.device_addr = Util.hexToByte(cbAddress.SelectedItem.ToString());
        }

        private void label38_Click(object sender, EventArgs e)
        {

        }

        private void button9_Click(object sender, EventArgs e)
        {
            // The search request is the 4 ASCII bytes "SERH". The list is cleared so only replies
            // to this search remain, and timer2 shows the results after its interval.
            udp.Send(System.Text.Encoding.ASCII.GetBytes("SERH"), 4);
            cfgbodyList.Clear();
            Task.Factory.StartNew(search_client);
            timer2.Start();
        }

        private void search_client()
        {
            byte[] data;
            // The loop ends when Receive returns null. Each reply is mapped onto SEC.CFGBody by
            // BytesToStruct.
            while ((data = udp.Receive()) != null)
            {
                // This loop runs on a background task, while timer2_Tick reads cfgbodyList on the
                // UI thread, so both use the same list.
                cfgbodyList.Add((SEC.CFGBody)SEC.BytesToStruct(data, typeof(SEC.CFGBody)));
            }
            
            if (cfgbodyList.Count > 0)
            { 
            }
        }

        private void button8_Click(object sender, EventArgs e)
        {
            if (comboBox3.SelectedItem != null)
            {
                // The settings window is given the shared udp object and the CFGBody stored in the
                // chosen combo item.
                ipmodify = new Ipmodify(udp, ((ComboxItemValue)comboBox3.SelectedItem).Values);
                ipmodify.Show();
            }
        }

        private void timer2_Tick(object sender, EventArgs e)
        {
            comboBox3.Items.Clear();
            foreach (SEC.CFGBody cfg in cfgbodyList)
            {
                string ip = cfg.LocalIP[0].ToString() + '.' + cfg.LocalIP[1].ToString() + '.' + cfg.LocalIP[2].ToString() + '.' + cfg.LocalIP[3].ToString();
                comboBox3.Items.Add(new ComboxItemValue(ip, cfg));
            }
            // The last item is selected. With no replies the count is 0, so the index is -1 and
            // nothing is selected.
            comboBox3.SelectedIndex = comboBox3.Items.Count - 1;
            // Stopping here makes timer2 fire once per search.
            timer2.Stop();
        }

        private void checkBox15_CheckedChanged(object sender, EventArgs e)
        {
            // Ticking checkBox15 enables cbAddress, cbBaudrate, cbPort and button10, and disables
            // the search controls: comboBox3, textBox18, button8 and button9. Unticking it
            // reverses both groups.
            checkBox16.Checked = !checkBox15.Checked;
            if (checkBox15.Checked)
            {
                cbAddress.Enabled = cbBaudrate.Enabled = cbPort.Enabled = button10.Enabled = true;
                comboBox3.Enabled = textBox18.Enabled = button8.Enabled = button9.Enabled = false;
            }
            else
            {
                cbAddress.Enabled = cbBaudrate.Enabled = cbPort.Enabled = button10.Enabled = false;
                comboBox3.Enabled = textBox18.Enabled = button8.Enabled = button9.Enabled = true;
            }
        }

        private void checkBox16_CheckedChanged(object sender, EventArgs e)
        {
            // Both handlers set the two groups from checkBox15's state, so the result is the same
            // whichever box raised the event.
            checkBox15.Checked = !checkBox16.Checked;
            if (checkBox15.Checked)
            {
                cbAddress.Enabled = cbBaudrate.Enabled = cbPort.Enabled = button10.Enabled = true;
                comboBox3.Enabled = textBox18.Enabled = button8.Enabled = button9.Enabled = false;
            }
            else
            {
                cbAddress.Enabled = cbBaudrate.Enabled = cbPort.Enabled = button10.Enabled = false;
                comboBox3.Enabled = textBox18.Enabled = button8.Enabled = button9.Enabled = true;
            }
        }

        private void button21_Click(object sender, EventArgs e)
        {
            byte flag = 0;
            // The relay value is the Values field of the ComboxItem chosen in comboBox4. flag
            // receives a byte from the call.
            if(api.API_ControlRelay(((ComboxItem)(comboBox4.SelectedItem)).Values, ref flag) != (byte)HF.STATUS.SUCCESS)
            {
            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose (disposing is true),
            // and never from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
