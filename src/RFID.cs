/*
 * Builds, sends and checks command frames for an HF card reader over either a serial port or a TCP
 * socket, and wraps each reader command in an API_ method. Every API_ method fills a request
 * payload, calls Function, which picks SerialFunction or TcpFunction by com_mode, and then copies
 * fields out of the reply payload. Both transport methods frame the payload as AA, address,
 * length, command, data, XOR checksum, BB, and check a reply of the same shape whose fourth byte
 * is a status. The request buffer indata, the reply buffer outdata, the length outlen, com_mode
 * and the log callback are static, so all instances share them. openPort or tcpConnect must
 * succeed before any API_ call.
 */
using System;
using System.Collections;
using System.IO.Ports;
using System.Net.Sockets;
using System.Timers;

namespace HF_Reader {
    /**
     * RFID class, contains API methods and their communication protocol over a serial port or TCP
     */
    public class RFID {
        /// <summary>
        /// Request payload scratch buffer shared by every API_ method and every instance; each call
        /// overwrites it from index 0 before passing it to Function, so two calls must not overlap.
        /// </summary>
        private static byte[] indata = new byte[256];
        /// <summary>
        /// Default reply buffer: Function clears it and copies the reply payload here, and the API_
        /// methods then pick their fields out of it.
        /// </summary>
        private static byte[] outdata = new byte[256];
        /// <summary>
        /// Payload length of the last reply written to outdata; Function sets it to 0 first and
        /// leaves it 0 on any failure other than a device status error.
        /// </summary>
        private static int outlen = 0;
        /// <summary>
        /// Return codes of the transport and API methods; 0 means success, and ERR_FAILURE means
        /// the reader answered with a nonzero status, whose code is then in errCode.
        /// </summary>
        public static int ERR_FAILURE = -1;
        public static int ERR_COM = -2;
        public static int ERR_TIMEOUT = -3;
        public static int ERR_DATACRC = -4;
        public static int ERR_DATALEN = -5;
        public static int ERR_INPARAM = -6;
        public static int ERR_FORMAT = -7;

        /// <summary>
        /// Applied to port.ReadTimeout, so a single port.Read blocks for at most this many
        /// milliseconds.
        /// </summary>
        private const int READ_TIMEOUT = 500;  // serial port read timeout 500ms

        private SerialPort port;  // create serial port object

        private Socket clientSocket;
        /// <summary>
        /// Read in the constructor, which creates a SerialPort only when it is 0, and again by
        /// Function on every call to pick the transport.
        /// </summary>
        public static int com_mode = 0;  // 0:COM  otherwise:TCP

        // define a delegate, used to return messages
        public delegate void CallbackDelegate(String message);
        /// <summary>
        /// Static, so the delegate passed to the most recently built RFID is the one every instance
        /// uses to report traffic.
        /// </summary>
        private static CallbackDelegate call;
        private Hashtable ht_timeout_set = new System.Collections.Hashtable();
        /// <summary>
        /// Milliseconds SerialFunction waits for a complete reply; TcpFunction uses this plus 200
        /// as the socket receive timeout.
        /// </summary>
        private int RevTimeout = 1800;

        /// <summary>
        /// Placed, cast to a byte, in the address field of most request frames; only values 0 to
        /// 255 survive the cast.
        /// </summary>
        public int device_addr = 0x00;

        //default baud loop
        public bool search_baud_flag = false;

        /// <summary>
        /// Stores the callback globally; when com_mode is nonzero at this point port stays null and
        /// only the TCP path can be used.
        /// </summary>
        public RFID(CallbackDelegate callbackDelegate) {
            call = callbackDelegate;
            // instantiate serial port object
            if (com_mode == 0)
                port = new SerialPort();
        }

        /// <summary>
        /// open the serial port
        /// </summary>
        /// <param name="portName">serial port name</param>
        /// <param name="baudrate">baud rate</param>
        /// <param name="dataBits">data bits</param>
        /// <param name="parity">parity check</param>
        /// <param name="stopBits">stop bits</param>
        public int openPort(string portName, int baudrate, byte dataBits, Parity parity, StopBits stopBits) {
            // Returns 0 once the port is open and -1 on any exception, such as a bad name, a port
            // already in use, or port being null.
            try {
                // set serial port parameters
                port.PortName = portName;
                port.BaudRate = baudrate;
                port.DataBits = dataBits;
                port.Parity = parity;
                port.StopBits = stopBits;
                port.ReadTimeout = READ_TIMEOUT;

                // open serial port
                port.Open();
                // The port parameters must be set before Open; ReadTimeout bounds each later
                // port.Read call in SerialFunction.
                return 0;
            } catch (Exception) {
                return (-1);
            }
        }

        /// <summary>
        /// close the serial port
        /// </summary>
        public void closePort() {
            // Closing is skipped when the port is not open, so calling this twice is harmless.
            if (port.IsOpen) {
                port.Close();
            }
        }

        /// <summary>
        /// Returns 0 when connected and 1 on any failure, unlike the negative ERR_ codes; the int
        /// parameter port hides the SerialPort field inside this method.
        /// </summary>
        public int tcpConnect(String host, int port) {
            clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try {
                clientSocket.Connect(host, port);
                if (clientSocket.Connected == true) {
                    return (0);
                } else {
                    clientSocket.Dispose();
                    return (1);
                }
            } catch {
                clientSocket.Dispose();
                return (1);
            }
        }
        /// <summary>
        /// Closes and disposes the socket, but leaves the reference in clientSocket.
        /// </summary>
        public void closeTcp() {
            if (clientSocket != null) {
                clientSocket.Close();
                clientSocket.Dispose();
            }
        }
        /// <summary>
        /// read and return CRC
        /// </summary>
        private static byte makeCrc(byte[] data, int startPos, int endPos) {
            // XOR of data[startPos] up to but not including data[endPos]; for bytes 00 03 88 05 0A
            // the result is 0x84. XOR over a range that already ends with its own checksum gives
            // 0, which is how replies are checked.
            byte crc = 0;
            for (int i = startPos; i < endPos; i++) {
                crc ^= data[i];
            }
            return crc;
        }

        private static int copyReply(byte[] src, int srcPos, int srcLen, byte[] dest, int len) {
            // Returns ERR_DATALEN without copying when len is negative, reaches past srcLen, or is
            // longer than dest; for srcPos 1, srcLen 5, len 4 the copy takes src[1..4].
            if (len < 0 || srcPos + len > srcLen || (dest != null && len > dest.Length)) {
                return ERR_DATALEN;
            }
            Array.Copy(src, srcPos, dest, 0, len);
            return 0;
        }

        //***************************** Communication protocol command*****************************

        private int Function(byte addr, byte cmd, byte[] inData, int inLen, byte[] outData, ref int outLen, ref byte errCode) {
            // Every API_ method goes through here; com_mode is read on each call, so changing it
            // switches transport for the next command.
            if (com_mode == 0) {
                return SerialFunction(addr, cmd, inData, inLen, outData, ref outLen, ref errCode);
            } else {
                return TcpFunction(addr, cmd, inData, inLen, outData, ref outLen, ref errCode);
            }
        }
        /// <summary>
        /// Sends one frame on the serial port and waits up to RevTimeout ms for the reply, polling
        /// every 50 ms. Returns 0, ERR_COM when the port is closed, ERR_TIMEOUT when under seven
        /// bytes arrive, ERR_FORMAT for a bad marker or checksum, ERR_DATALEN when the payload does
        /// not fit outData, or ERR_FAILURE with errCode set when the status byte is nonzero. The
        /// hex dump of both frames and the result is passed to the callback.
        /// </summary>
        private int SerialFunction(byte addr, byte cmd, byte[] inData, int inLen, byte[] outData, ref int outLen, ref byte errCode) {
            bool isTimeout = false;
            byte[] sendBuffer = new byte[512];
            byte[] revBuffer = new byte[2048];          // define a buffer array, used to save received data
            int rtnCode = 0;                            // return the operation results
            string strRecv = "";
            outLen = 0;

            // Get the current delegate of the callback function
            CallbackDelegate tempcall = call;

            // A null payload is sent as an empty one whatever inLen says, so callers may pass null
            // with 0.
            if (inData == null) {
                inLen = 0;
            }
            // Frame layout: [0]=0xAA, [1]=address, [2]=inLen+1 (payload plus command byte),
            // [3]=command, [4..]=payload, then the checksum and 0xBB; the frame is 6+inLen bytes.
            // LED with duration 5 and freq 10 at address 0 gives AA 00 03 88 05 0A 84 BB.
            sendBuffer[0] = 0xAA;
            sendBuffer[1] = addr;
            // The length byte counts the command byte too, so inLen must stay at or below 254 to
            // fit.
            sendBuffer[2] = (byte)(inLen + 1);
            sendBuffer[3] = cmd;
            if (inData != null && inLen != 0) {
                Array.Copy(inData, 0, sendBuffer, 4, inLen);
            }
            // The checksum covers the address, length, command and payload, but not the 0xAA start
            // byte.
            sendBuffer[4 + inLen] = makeCrc(sendBuffer, 1, 4 + inLen);
            sendBuffer[5 + inLen] = 0xBB;

            if (port.IsOpen) {
                // Leftover bytes from an earlier exchange are read away first so they are not
                // taken as the start of this reply.
                if (port.BytesToRead > 0 && port.BytesToRead < revBuffer.Length) {
                    port.Read(revBuffer, 0, port.BytesToRead);
                }
                port.Write(sendBuffer, 0, 6 + inLen);
            } else {
                rtnCode = ERR_COM;
                if (tempcall != null) {
                    tempcall("Communication port is not open\r\n");
                }
            }

            if (rtnCode == 0) {
                if (tempcall != null) {
                    strRecv = "\r\n>>  ";
                    for (int i = 0; i < 6 + inLen; i++) {
                        strRecv += String.Format("{0:X2} ", sendBuffer[i]);
                    }
                    strRecv += "\r\n";
                    tempcall(strRecv);
                }

                // One-shot timer; its Elapsed handler runs on a pool thread and only sets
                // isTimeout, which ends the polling loop below.
                System.Timers.Timer rev_timeout = new System.Timers.Timer(RevTimeout);
                rev_timeout.Elapsed += (object o, ElapsedEventArgs e) => { isTimeout = true; };
                rev_timeout.AutoReset = false;
                rev_timeout.Enabled = true;
                isTimeout = false;
                int readLen = 0, frmLen = 0;                // readLen: received data length; frmLen: length of the received data frame
                rev_timeout.Start();
                while (isTimeout == false) {
                    int tempLength = port.BytesToRead;
                    if (tempLength > 0) {
                        try {
                            readLen += port.Read(revBuffer, readLen, Math.Min(tempLength, revBuffer.Length - readLen));
                            // Once three bytes are in, the reply length byte gives the whole frame
                            // size: length byte + 5, so a length byte of 3 means an 8-byte frame.
                            if (frmLen == 0 && readLen >= 3) {
                                frmLen = revBuffer[2];
                                frmLen += 5;
                            }
                            if (frmLen >= revBuffer.Length) {
                                frmLen = revBuffer.Length - 1;
                                break;
                            }
                            // Stops as soon as the whole frame is in; if the device sends less,
                            // the loop runs until the timer fires.
                            if (readLen > 0 && frmLen > 0 && readLen >= frmLen) {
                                break;
                            }

                        } catch (TimeoutException) {
                            // A blocking read that times out is treated as no reply, which makes
                            // the result ERR_TIMEOUT below.
                            readLen = 0;
                            break;
                        }
                    }
                    // Polling interval; the reply is noticed at most about 50 ms after it arrives.
                    System.Threading.Thread.Sleep(50);
                }
                rev_timeout.Stop();

                // Only the bytes of the expected frame length are logged; the result text is
                // appended below.
                if (tempcall != null) {
                    strRecv = "<<  ";
                    for (int i = 0; i < frmLen; i++) {
                        strRecv += String.Format("{0:X2} ", revBuffer[i]);
                    }
                    strRecv += "---";
                }

                outLen = 0;
                // Fewer than seven bytes received is reported as ERR_TIMEOUT, whether or not
                // anything arrived.
                if (readLen > 6) {
                    if (revBuffer[0] != 0xAA || revBuffer[frmLen - 1] != 0xBB) {
                        rtnCode = ERR_FORMAT;
                    } else if (makeCrc(revBuffer, 1, revBuffer[2] + 4) != 0) {
                        rtnCode = ERR_FORMAT;    // data verification error
                    } else {
                        // Frame length is taken again from the length byte; a length byte of 0
                        // gives 5, which is rejected as ERR_DATALEN.
                        frmLen = revBuffer[2] + 5;
                        if (frmLen < 6) {
                            outLen = 0;
                            rtnCode = ERR_DATALEN;
                        } else {
                            // The payload is the length byte minus the status byte; length byte 5
                            // means 4 payload bytes copied from offset 4.
                            outLen = revBuffer[2] - 1;
                            if (outData != null && outLen > outData.Length) {
                                outLen = 0;
                                rtnCode = ERR_DATALEN;
                            } else {
                                if (outData != null) {
                                    // The whole outData array is zeroed first, so bytes past
                                    // outLen never hold values from an earlier reply.
                                    Array.Clear(outData, 0, outData.Length);
                                    Array.Copy(revBuffer, 4, outData, 0, outLen);
                                }

                                // Byte 3 is the reader's status; on a nonzero status the payload
                                // is still copied, and its first byte is returned as errCode.
                                if (revBuffer[3] == 0) {
                                    rtnCode = 0;    // operation succeeded
                                } else {
                                    errCode = revBuffer[4];
                                    rtnCode = ERR_FAILURE;    // operation failed
                                }
                            }
                        }
                    }
                } else {
                    rtnCode = ERR_TIMEOUT;    // communication time out
                }
            }

            // strRecv is built even without a callback and is only sent when one is set; on
            // ERR_COM it holds just the result and time.
            if (rtnCode == 0) {
                strRecv += "success\r\n";
            } else {
                strRecv += "failure\r\n";
            }
            strRecv += DateTime.Now.ToLocalTime().ToString() + "\r\n";
            strRecv += "- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\r\n";
            if (tempcall != null) {
                tempcall(strRecv);
            }
            return rtnCode;
        }

        /// <summary>
        /// Same frame building and reply checks as SerialFunction, but sends with one Socket.Send
        /// and reads with blocking Receive calls bounded by RevTimeout+200 ms. Any exception while
        /// receiving, including the receive timeout, becomes ERR_TIMEOUT, and a reply shorter than
        /// seven bytes is also ERR_TIMEOUT.
        /// </summary>
        private int TcpFunction(byte addr, byte cmd, byte[] inData, int inLen, byte[] outData, ref int outLen, ref byte errCode) {
            byte[] sendBuffer = new byte[512];          // define a buffer array, used to send data
            byte[] readBuffer = new byte[2048];          // define a buffer array, used to save received data
            int rtnCode = 0;                            // return the operation results
            string message = "";
            outLen = 0;

            // Get the current delegate of the callback function
            CallbackDelegate tempcall = call;

            if (inData == null) {
                inLen = 0;
            }
            sendBuffer[0] = 0xAA;
            sendBuffer[1] = addr;
            sendBuffer[2] = (byte)(inLen + 1);
            sendBuffer[3] = cmd;
            if (inData != null && inLen != 0) {
                Array.Copy(inData, 0, sendBuffer, 4, inLen);
            }
            sendBuffer[4 + inLen] = makeCrc(sendBuffer, 1, 4 + inLen);
            sendBuffer[5 + inLen] = 0xBB;

            // Connected reflects the last socket operation, so a dropped link may only show up as
            // a failed Send or Receive.
            if (clientSocket.Connected == true) {
                clientSocket.Send(sendBuffer, 6 + inLen, SocketFlags.None);
            } else {
                rtnCode = ERR_COM;
                if (tempcall != null) {
                    tempcall("Communication port is not open\r\n");
                }
            }

            if (rtnCode == 0) {
                if (tempcall != null) {
                    message = "\r\n>>  ";
                    for (int i = 0; i < 6 + inLen; i++) {
                        message += String.Format("{0:X2} ", sendBuffer[i]);
                    }
                    message += "\r\n";
                    tempcall(message);
                }

                // 1800 + 200 = 2000 ms for each Receive call, not for the whole reply.
                clientSocket.ReceiveTimeout = RevTimeout + 200;
                int frmLen = 0;                // length of the received data frame
                int revLength = 0;
                try {
                    if ((revLength = clientSocket.Receive(readBuffer)) > 0) //读取返回
                    {
                        // A reply can arrive in several segments: read on until the frame is whole.
                        int n = revLength;
                        // Keeps reading while the last read returned bytes and the frame is
                        // shorter than its length byte + 5; a Receive returning 0 (peer closed)
                        // ends the loop with whatever arrived.
                        while (n > 0 && (revLength < 3 || revLength < readBuffer[2] + 5)) {
                            revLength += n = clientSocket.Receive(readBuffer, revLength, readBuffer.Length - revLength, SocketFlags.None);
                        }
                        // frmLen stays 0 when fewer than three bytes arrived, and the length check
                        // below then reports ERR_TIMEOUT.
                        if (revLength >= 3) {
                            frmLen = readBuffer[2];
                            frmLen += 5;
                        }
                    }
                } catch {
                    // Covers the receive timeout and socket errors alike; the reply dump is then
                    // left out of the log.
                    rtnCode = ERR_TIMEOUT;    // communication time out
                }

                if (rtnCode == 0) {
                    if (tempcall != null) {
                        message = "<<  ";
                        for (int i = 0; i < frmLen; i++) {
                            message += String.Format("{0:X2} ", readBuffer[i]);
                        }
                        message += "---";
                    }

                    outLen = 0;
                    // From here the checks match SerialFunction: markers, XOR checksum, payload
                    // length against outData, then the status byte.
                    if (revLength > 6) {
                        if (readBuffer[0] != 0xAA || readBuffer[frmLen - 1] != 0xBB) {
                            rtnCode = ERR_FORMAT;
                        } else if (makeCrc(readBuffer, 1, readBuffer[2] + 4) != 0) {
                            rtnCode = ERR_FORMAT;    // data verification error
                        } else {
                            frmLen = readBuffer[2] + 5;
                            if (frmLen < 6) {
                                outLen = 0;
                                rtnCode = ERR_DATALEN;
                            } else {
                                outLen = readBuffer[2] - 1;
                                if (outData != null && outLen > outData.Length) {
                                    outLen = 0;
                                    rtnCode = ERR_DATALEN;
                                } else {
                                    if (outData != null) {
                                        Array.Clear(outData, 0, outData.Length);
                                        Array.Copy(readBuffer, 4, outData, 0, outLen);
                                    }

                                    if (readBuffer[3] == 0) {
                                        rtnCode = 0;    // operation succeeded
                                    } else {
                                        errCode = readBuffer[4];
                                        rtnCode = ERR_FAILURE;    // operation failed
                                    }
                                }
                            }
                        }
                    } else {
                        rtnCode = ERR_TIMEOUT;    // communication time out
                    }
                }
            }

            // message still holds the sent-frame text unless a reply dump replaced it; only the
            // part after the last callback is new.
            if (rtnCode == 0) {
                message += "success\r\n";
            } else {
                message += "failure\r\n";
            }
            message += DateTime.Now.ToLocalTime().ToString() + "\r\n";
            message += "- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \r\n";
            if (tempcall != null) {
                tempcall(message);
            }
            return rtnCode;
        }

        /// <summary>
        /// set device serial num, it‘s16 hex codes. valid when set by factory.
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_SetSerNum(byte[] sn, ref byte errCode) {
            // Always sends 8 bytes from sn, so sn must hold at least 8; the reply goes to the
            // shared outdata and is not returned.
            return Function((byte)device_addr, 0x82, sn, 8, outdata, ref outlen, ref errCode);
        }

        /// <summary>
        /// get device serial num
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_GetSerNum(byte[] sn, ref byte errCode) {
            // Sent to address 0 instead of device_addr; the serial number is reply payload bytes 1
            // to 8, so sn needs room for 8 bytes.
            int sta = Function(0, 0x83, null, 0, outdata, ref outlen, ref errCode);
            if (sta == 0) {
                Array.Copy(outdata, 1, sn, 0, 8);
            }
            return sta;
        }

        /// <summary>
        /// get firmware version number
        /// </summary>
        /// <param name="version"></param>
        /// <param name="verlen"></param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_GetVersionNum(byte[] version, ref int verlen, ref byte errCode) {
            // The whole reply payload is the version; verlen is set before the copy, so it holds
            // the reply length even when version is too short and ERR_DATALEN comes back.
            int sta = Function(0, 0x86, null, 0, outdata, ref outlen, ref errCode);
            if (sta == 0) {
                verlen = outlen;
                sta = copyReply(outdata, 0, outlen, version, verlen);
            }
            return sta;
        }

        /// <summary>
        /// set device address
        /// </summary>
        /// <param name="addr">0x00 to 0xFE</param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_SetDeviceAddr(byte addr, ref byte errCode) {
            byte[] buff = new byte[] { addr };

            // The frame is sent to the current device_addr; the new address is the only payload
            // byte, and device_addr itself is not changed here.
            return Function((byte)device_addr, 0x80, buff, buff.Length, outdata, ref outlen, ref errCode);
        }

        /// <summary>
        /// set baud rate
        /// </summary>
        /// <param name="baud">0:9600 1:19200 2:38400 3:57600 4:115200</param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_SetBaudrate(byte baud, ref byte errCode) {
            // The single payload byte is the rate code listed above, not a rate in baud.
            byte[] buff = new byte[] { baud };
            return Function((byte)device_addr, 0x81, buff, buff.Length, outdata, ref outlen, ref errCode);
        }

        /// <summary>
        /// control the LED light
        /// </summary>
        /// <param name="freq">twinkling frequency</param>
        /// <param name="duration">continued time</param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_ControlLED(byte freq, byte duration, ref byte errCode) {
            // duration goes first and freq second in the payload, the reverse of the parameter
            // order.
            indata[0] = duration;
            indata[1] = freq;
            return Function((byte)device_addr, 0x88, indata, 2, outdata, ref outlen, ref errCode);
        }

        /// <summary>
        /// control beep
        /// </summary>
        /// <param name="freq">buzz frequency</param>
        /// <param name="duration">continued time</param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_ControlBuzzer(byte freq, byte duration, ref byte errCode) {
            // Same two-byte layout as API_ControlLED: duration then freq.
            indata[0] = duration;
            indata[1] = freq;
            return Function((byte)device_addr, 0x89, indata, 2, outdata, ref outlen, ref errCode);
        }

        /// <summary>
        /// control relay
        /// </summary>
        /// <param name="action"></param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_ControlRelay(byte action, ref byte errCode) {
            // One-byte payload holding action.
            indata[0] = action;
            return Function((byte)device_addr, 0x8E, indata, 1, outdata, ref outlen, ref errCode);
        }

        /// <summary>
        /// request card in ISO14443-3A standard
        /// </summary>
        /// <param name="reqMode">request model</param>
        /// <param name="cardType">card type</param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_ISO14443A_Request(byte reqMode, byte[] cardType, ref byte errCode) {
            // The first two reply payload bytes are the card type, so cardType needs room for 2.
            indata[0] = reqMode;
            int rtnCode = Function((byte)device_addr, 0x03, indata, 1, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                Array.Copy(outdata, 0, cardType, 0, 2);
            }
            return rtnCode;
        }

        /// <summary>
        /// anticollision detection
        /// </summary>
        /// <param name="resdata"></param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_ISO14443A_Anticoll(byte[] resdata, ref byte errCode) {
            // Skips reply payload byte 0 and returns the next four bytes in resdata.
            int rtnCode = Function((byte)device_addr, 0x04, null, 0, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                Array.Copy(outdata, 1, resdata, 0, 4);
            }
            return rtnCode;
        }

        /// <summary>
        /// select card
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_ISO14443A_Select(byte[] uid, ref byte errCode) {
            // Sends exactly the first four bytes of uid, which must hold at least four.
            indata[0] = uid[0];
            indata[1] = uid[1];
            indata[2] = uid[2];
            indata[3] = uid[3];
            return Function((byte)device_addr, 0x05, indata, 4, outdata, ref outlen, ref errCode);
        }

        /// <summary>
        /// halt card
        /// </summary>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_ISO14443A_Halt(ref byte errCode) {
            return Function((byte)device_addr, 0x06, null, 0, outdata, ref outlen, ref errCode);
        }

        /// <summary>
        /// get uid of card in ISO14443-3A standard
        /// </summary>
        /// <param name="reqMode">request mode</param>
        /// <param name="haltFlag">halt or not</param>
        /// <param name="cardFlag">the type of the card</param>
        /// <param name="uid">card UID</param>
        /// <param name="uidlen"></param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_ISO14443A_GetUID(byte reqMode, byte haltFlag, ref byte cardFlag, byte[] uid, ref int uidlen, ref byte errCode) {
            // Payload is reqMode then haltFlag.
            indata[0] = reqMode;
            indata[1] = haltFlag;
            int rtnCode = Function((byte)device_addr, 0x25, indata, 2, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                // Reply payload byte 0 is the card flag and the rest is the UID; a 5-byte payload
                // gives uidlen 4 copied from offset 1.
                cardFlag = outdata[0];
                uidlen = outlen - 1;
                rtnCode = copyReply(outdata, 1, outlen, uid, uidlen);
            }
            return rtnCode;
        }

        /// <summary>
        /// Read Ultralight card
        /// </summary>
        /// <param name="reqMode">0:reading the manufacturer's information 1:reading the user's information</param>
        /// <param name="blkAddr">0 to 15</param>
        /// <param name="data">4-byte data read from the card</param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_UL_Read(byte reqMode, byte blkAddr, byte[] data, ref byte errCode) {
            // Uses the same command code and first three payload bytes as API_MF_Read with the
            // block count fixed at 1 and no key; the first four reply payload bytes go to data.
            indata[0] = reqMode;
            indata[1] = 0x01;
            indata[2] = blkAddr;
            int rtnCode = Function((byte)device_addr, 0x20, indata, 3, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                Array.Copy(outdata, 0, data, 0, 4);
            }
            return rtnCode;
        }

        /// <summary>
        /// write Ultralight card
        /// </summary>
        /// <param name="reqMode">0:write user information 1:write manage information</param>
        /// <param name="blkAddr">0 to 47</param>
        /// <param name="data">4-byte data have been written in the card</param>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public int API_UL_Write(byte reqMode, byte blkAddr, byte[] data, ref byte errCode) {
            // Seven-byte payload: reqMode, block count 1, blkAddr, then the first four bytes of
            // data.
            indata[0] = reqMode;
            indata[1] = 0x01;
            indata[2] = blkAddr;
            Array.Copy(data, 0, indata, 3, 4);
            return Function((byte)device_addr, 0x21, indata, 7, outdata, ref outlen, ref errCode);
        }

        //读指定卡块数据
        public int API_MF_Read(byte reqMode, byte blkCnt, byte blkAddr, byte[] key, byte[] data, ref int datalen, byte[] uid, ref byte errCode) {
            // Nine-byte payload: reqMode, blkCnt, blkAddr, then a six-byte key taken from key.
            indata[0] = reqMode;
            indata[1] = blkCnt;
            indata[2] = blkAddr;
            Array.Copy(key, 0, indata, 3, 6);
            int rtnCode = Function((byte)device_addr, 0x20, indata, 9, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                Array.Copy(outdata, 0, uid, 0, 4);
                // Reply payload starts with four UID bytes and the rest is block data; a 20-byte
                // payload gives datalen 16.
                datalen = outlen - 4;
                rtnCode = copyReply(outdata, 4, outlen, data, datalen);
            }
            return rtnCode;
        }

        //写指定卡块数据
        public int API_MF_Write(byte reqMode, byte blkCnt, byte blkAddr, byte[] key, byte[] data, int datalen, byte[] uid, ref byte errCode) {
            // Payload is reqMode, blkCnt, blkAddr, six key bytes, then datalen data bytes,
            // 9+datalen in all.
            indata[0] = reqMode;
            indata[1] = blkCnt;
            indata[2] = blkAddr;
            Array.Copy(key, 0, indata, 3, 6);
            // indata holds 256 bytes, so datalen must not exceed 247 here.
            Array.Copy(data, 0, indata, 9, datalen);
            int rtnCode = Function((byte)device_addr, 0x21, indata, 9 + datalen, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                Array.Copy(outdata, 0, uid, 0, 4);
            }
            return rtnCode;
        }

        //初始化值块
        public int API_MF_InitVal(byte reqMode, byte sector, byte[] key, byte[] value, byte[] uid, ref byte errCode) {
            // Twelve-byte payload: reqMode, sector, six key bytes, four value bytes; the first
            // four reply payload bytes are returned as the UID.
            indata[0] = reqMode;
            indata[1] = sector;
            Array.Copy(key, 0, indata, 2, 6);
            Array.Copy(value, 0, indata, 8, 4);
            int rtnCode = Function((byte)device_addr, 0x22, indata, 12, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                Array.Copy(outdata, 0, uid, 0, 4);
            }
            return rtnCode;
        }

        //value块减值操作
        public int API_MF_Dec(byte reqMode, byte sector, byte[] key, byte[] value, byte[] uid, byte[] curValue, ref byte errCode) {
            // Same twelve-byte payload as API_MF_InitVal with value as the amount.
            indata[0] = reqMode;
            indata[1] = sector;
            Array.Copy(key, 0, indata, 2, 6);
            Array.Copy(value, 0, indata, 8, 4);
            int rtnCode = Function((byte)device_addr, 0x23, indata, 12, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                Array.Copy(outdata, 0, uid, 0, 4);
                // Reply payload bytes 4 to 7 hold the value after the operation.
                Array.Copy(outdata, 4, curValue, 0, 4);
            }
            return rtnCode;
        }

        //value块加值操作
        public int API_MF_Inc(byte reqMode, byte sector, byte[] key, byte[] value, byte[] uid, byte[] curValue, ref byte errCode) {
            // Same layout and reply as API_MF_Dec under its own command code.
            indata[0] = reqMode;
            indata[1] = sector;
            Array.Copy(key, 0, indata, 2, 6);
            Array.Copy(value, 0, indata, 8, 4);
            int rtnCode = Function((byte)device_addr, 0x24, indata, 12, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                Array.Copy(outdata, 0, uid, 0, 4);
                Array.Copy(outdata, 4, curValue, 0, 4);
            }
            return rtnCode;
        }

        //CPU卡切换到ISO14443-4 protocol layer
        public int API_CPU_RATS(byte[] ats, ref int atslen, ref byte errCode) {
            // The two payload bytes are fixed; the whole reply payload is returned as the ATS.
            indata[0] = 38;
            indata[1] = 0;
            int rtnCode = Function((byte)device_addr, 0x27, indata, 2, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                atslen = outlen;
                rtnCode = copyReply(outdata, 0, outlen, ats, atslen);
            }
            return rtnCode;
        }

        //选择CPU卡的天线
        public int API_CPU_ResetAnt(ref byte errCode) {
            // No payload; only the status is checked.
            return Function((byte)device_addr, 0x29, null, 0, outdata, ref outlen, ref errCode);
        }

        //CPU卡在ISO14443-4 protocol layer中发送和接收数据
        public int API_CPU_APDU(byte[] command, byte cmdlen, byte[] resdata, ref int reslen, ref byte errCode) {
            // Payload is a zero byte, cmdlen, then cmdlen bytes of command; the whole reply
            // payload is returned in resdata.
            indata[0] = 0;
            indata[1] = cmdlen;
            Array.Copy(command, 0, indata, 2, cmdlen);
            int rtnCode = Function((byte)device_addr, 0x28, indata, 2 + cmdlen, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                reslen = outlen;
                rtnCode = copyReply(outdata, 0, outlen, resdata, reslen);
            }
            return rtnCode;
        }

        //查询15693卡
        public int API_ISO15693_Inventory(byte flags, byte afi, byte[] mask, byte masklen, ref int cardCnt, byte[] uids, ref byte errCode) {
            // Payload is flags, afi, masklen and masklen mask bytes; mask is read only when
            // masklen is above 0, so it may be null with masklen 0.
            indata[0] = flags;
            indata[1] = afi;
            indata[2] = masklen;
            if (masklen > 0) {
                Array.Copy(mask, 0, indata, 3, masklen);
            }
            int rtnCode = Function((byte)device_addr, 0x10, indata, 3 + masklen, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                cardCnt = outdata[0];
                // Reply payload byte 0 is the card count, followed by 10 bytes per card; two cards
                // copy 20 bytes from offset 1, and copyReply fails if fewer arrived or uids is too
                // short.
                rtnCode = copyReply(outdata, 1, outlen, uids, cardCnt * 10);
            }
            return rtnCode;
        }

        //读15693卡块数据
        public int API_ISO15693_Read(byte flags, byte blkAddr, byte blkCnt, byte[] uid, byte[] data, ref int datalen, ref byte errCode) {
            // Payload starts with flags, blkAddr and blkCnt, and the eight UID bytes follow only
            // in the mode picked below.
            indata[0] = flags;
            indata[1] = blkAddr;
            indata[2] = blkCnt;
            int rtnCode;
            // The UID is sent only when bit 0x20 is set and bit 0x04 is clear: flags 0x22 gives
            // 0x20 and sends it, 0x26 gives 0x24 and does not.
            if ((flags & 0x24) == (0x20)) {
                if (uid == null) {
                    // In UID mode a null uid is rejected before anything is sent.
                    return ERR_INPARAM;
                }
                Array.Copy(uid, 0, indata, 3, 8);
                rtnCode = Function((byte)device_addr, 0x11, indata, 11, outdata, ref outlen, ref errCode);
            } else
                rtnCode = Function((byte)device_addr, 0x11, indata, 3, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                // Reply payload byte 0 is skipped and the rest is block data.
                datalen = outlen - 1;
                rtnCode = copyReply(outdata, 1, outlen, data, datalen);
            }
            return rtnCode;
        }

        //写15693卡块数据
        public int API_ISO15693_Write(byte flags, byte blkAddr, byte blkCnt, byte[] uid, byte[] data, int datalen, ref byte errCode) {
            // Same UID-mode test as API_ISO15693_Read; data follows the UID in that mode and the
            // three header bytes otherwise.
            indata[0] = flags;
            indata[1] = blkAddr;
            indata[2] = blkCnt;
            int rtnCode;
            // In UID mode the payload is 11+datalen bytes, otherwise 3+datalen.
            if ((flags & 0x24) == (0x20)) {
                if (uid == null) {
                    return ERR_INPARAM;
                }
                Array.Copy(uid, 0, indata, 3, 8);
                Array.Copy(data, 0, indata, 11, datalen);
                rtnCode = Function((byte)device_addr, 0x12, indata, 11 + datalen, outdata, ref outlen, ref errCode);
            } else {
                Array.Copy(data, 0, indata, 3, datalen);
                rtnCode = Function((byte)device_addr, 0x12, indata, 3 + datalen, outdata, ref outlen, ref errCode);
            }
            return rtnCode;
        }

        //锁定15693卡块
        public int API_ISO15693_Lock(byte flags, byte blkAddr, byte[] uid, ref byte errCode) {
            // Payload is flags and blkAddr, plus eight UID bytes under the same flag test.
            indata[0] = flags;
            indata[1] = blkAddr;
            int rtnCode;
            if ((flags & 0x24) == (0x20)) {
                if (uid == null) {
                    return ERR_INPARAM;
                }
                Array.Copy(uid, 0, indata, 2, 8);
                rtnCode = Function((byte)device_addr, 0x13, indata, 10, outdata, ref outlen, ref errCode);
            } else
                rtnCode = Function((byte)device_addr, 0x13, indata, 2, outdata, ref outlen, ref errCode);
            return rtnCode;
        }

        //15693卡进入quiet模式
        public int API_ISO15693_StayQuiet(byte flags, byte[] uid, ref byte errCode) {
            // Always needs a UID, whatever the flags; a null uid returns ERR_INPARAM before
            // sending.
            indata[0] = flags;
            if (uid == null) {
                return ERR_INPARAM;
            }
            Array.Copy(uid, 0, indata, 1, 8);
            return Function((byte)device_addr, 0x14, indata, 9, outdata, ref outlen, ref errCode);
        }

        //选择15693卡处于selected状态
        public int API_ISO15693_Select(byte flags, byte[] uid, ref byte errCode) {
            // Like API_ISO15693_StayQuiet, always sends flags followed by eight UID bytes.
            indata[0] = flags;
            if (uid == null) {
                return ERR_INPARAM;
            }
            Array.Copy(uid, 0, indata, 1, 8);
            return Function((byte)device_addr, 0x15, indata, 9, outdata, ref outlen, ref errCode);
        }

        //15693卡返回ready状态
        public int API_ISO15693_ResetToReady(byte flags, byte[] uid, ref byte errCode) {
            // Payload is flags alone, or flags and eight UID bytes when the flag test selects UID
            // mode.
            indata[0] = flags;
            int rtnCode;
            if ((flags & 0x24) == (0x20)) {
                if (uid == null) {
                    return ERR_INPARAM;
                }
                Array.Copy(uid, 0, indata, 1, 8);
                rtnCode = Function((byte)device_addr, 0x16, indata, 9, outdata, ref outlen, ref errCode);
            } else
                rtnCode = Function((byte)device_addr, 0x16, indata, 1, outdata, ref outlen, ref errCode);
            return rtnCode;
        }

        //15693卡写应用类型
        public int API_ISO15693_WriteAFI(byte flags, byte AFI, byte[] uid, ref byte errCode) {
            // Payload is flags and AFI, plus the UID under the same flag test.
            indata[0] = flags;
            indata[1] = AFI;
            int rtnCode;
            if ((flags & 0x24) == (0x20)) {
                if (uid == null) {
                    return ERR_INPARAM;
                }
                Array.Copy(uid, 0, indata, 2, 8);
                rtnCode = Function((byte)device_addr, 0x17, indata, 10, outdata, ref outlen, ref errCode);
            } else
                rtnCode = Function((byte)device_addr, 0x17, indata, 2, outdata, ref outlen, ref errCode);
            return rtnCode;
        }

        //15693卡锁定应用类型
        public int API_ISO15693_LockAFI(byte flags, byte[] uid, ref byte errCode) {
            // Payload is flags, plus the UID under the same flag test.
            indata[0] = flags;
            int rtnCode;
            if ((flags & 0x24) == (0x20)) {
                if (uid == null) {
                    return ERR_INPARAM;
                }
                Array.Copy(uid, 0, indata, 1, 8);
                rtnCode = Function((byte)device_addr, 0x18, indata, 9, outdata, ref outlen, ref errCode);
            } else
                rtnCode = Function((byte)device_addr, 0x18, indata, 1, outdata, ref outlen, ref errCode);
            return rtnCode;
        }

        //写DSFID
        public int API_ISO15693_WriteDSFID(byte flags, byte DSFID, byte[] uid, ref byte errCode) {
            // Payload is flags and DSFID, plus the UID under the same flag test.
            indata[0] = flags;
            indata[1] = DSFID;
            int rtnCode;
            if ((flags & 0x24) == (0x20)) {
                if (uid == null) {
                    return ERR_INPARAM;
                }
                Array.Copy(uid, 0, indata, 2, 8);
                rtnCode = Function((byte)device_addr, 0x19, indata, 10, outdata, ref outlen, ref errCode);
            } else
                rtnCode = Function((byte)device_addr, 0x19, indata, 2, outdata, ref outlen, ref errCode);
            return rtnCode;
        }

        //锁定DSFID
        public int API_ISO15693_LockDSFID(byte flags, byte[] uid, ref byte errCode) {
            // Payload is flags, plus the UID under the same flag test.
            indata[0] = flags;
            int rtnCode;
            if ((flags & 0x24) == (0x20)) {
                if (uid == null) {
                    return ERR_INPARAM;
                }
                Array.Copy(uid, 0, indata, 1, 8);
                rtnCode = Function((byte)device_addr, 0x1A, indata, 9, outdata, ref outlen, ref errCode);
            } else
                rtnCode = Function((byte)device_addr, 0x1A, indata, 1, outdata, ref outlen, ref errCode);
            return rtnCode;
        }

        //读取系统信息
        public int API_ISO15693_GetSysInfo(byte flags, byte[] uid, byte[] resdata, ref int reslen, ref byte errCode) {
            // Payload is flags, plus the UID under the same flag test.
            indata[0] = flags;
            int rtnCode;
            if ((flags & 0x24) == (0x20)) {
                if (uid == null) {
                    return ERR_INPARAM;
                }
                Array.Copy(uid, 0, indata, 1, 8);
                rtnCode = Function((byte)device_addr, 0x1B, indata, 9, outdata, ref outlen, ref errCode);
            } else
                rtnCode = Function((byte)device_addr, 0x1B, indata, 1, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                // Reply payload byte 0 is skipped and the remainder goes to resdata.
                reslen = outlen - 1;
                rtnCode = copyReply(outdata, 1, outlen, resdata, reslen);
            }
            return rtnCode;
        }

        //读15693卡块安全状态
        public int API_ISO15693_GetMulSecurity(byte flags, byte blkAddr, byte blkCnt, byte[] uid, byte[] data, ref int datalen, ref byte errCode) {
            // Same payload layout as API_ISO15693_Read: flags, blkAddr, blkCnt and the UID in UID
            // mode.
            indata[0] = flags;
            indata[1] = blkAddr;
            indata[2] = blkCnt;
            int rtnCode;
            if ((flags & 0x24) == (0x20)) {
                if (uid == null) {
                    return ERR_INPARAM;
                }
                Array.Copy(uid, 0, indata, 3, 8);
                rtnCode = Function((byte)device_addr, 0x1C, indata, 11, outdata, ref outlen, ref errCode);
            } else
                rtnCode = Function((byte)device_addr, 0x1C, indata, 3, outdata, ref outlen, ref errCode);
            if (rtnCode == 0) {
                // Reply payload byte 0 is skipped and the remainder goes to data.
                datalen = outlen - 1;
                rtnCode = copyReply(outdata, 1, outlen, data, datalen);
            }
            return rtnCode;
        }

        //对15693卡进行透传
        public int API_ISO15693_TransCmd(byte[] command, byte cmdlen, byte[] resdata, ref int reslen, ref byte errCode) {
            // Payload is cmdlen followed by cmdlen bytes of command.
            indata[0] = cmdlen;
            Array.Copy(command, 0, indata, 1, cmdlen);
            // The reply length goes to a local instead of the shared outlen; the whole reply
            // payload is copied to resdata.
            int statlen = 0;
            int rtnCode = Function((byte)device_addr, 0x1D, indata, 1 + cmdlen, outdata, ref statlen, ref errCode);
            if (rtnCode == 0) {
                reslen = statlen;
                rtnCode = copyReply(outdata, 0, statlen, resdata, reslen);
            }
            return rtnCode;
        }

        /// <summary>
        /// The caller's outdata and outlen hide the shared fields, so the reply payload lands in
        /// the caller's buffer directly and is not validated further.
        /// </summary>
        public int API_ISO14443B_Request(byte[] outdata, ref int outlen, ref byte errCode) {
            return Function((byte)device_addr, 0x09, null, 0, outdata, ref outlen, ref errCode);
        }

        /// <summary>
        /// No payload; the reply payload is written straight into the caller's outdata.
        /// </summary>
        public int API_ISO14443B_AnticollB(byte[] outdata, ref int outlen, ref byte errCode) {
            return Function((byte)device_addr, 0x0A, null, 0, outdata, ref outlen, ref errCode);
        }

        /// <summary>
        /// Sends all of serial_id as the payload, so its length sets the frame size.
        /// </summary>
        public int API_ISO14443B_Attrib(byte[] serial_id, byte[] outdata, ref int outlen, ref byte errCode) {
            return Function((byte)device_addr, 0x0B, serial_id, serial_id.Length, outdata, ref outlen, ref errCode);

        }

        /// <summary>
        /// No payload; the reply payload is written straight into the caller's outdata.
        /// </summary>
        public int API_ISO14443B_RST(byte[] outdata, ref int outlen, ref byte errCode) {
            return Function((byte)device_addr, 0x0C, null, 0, outdata, ref outlen, ref errCode);
        }

        /// <summary>
        /// Sends all of serial_id as the payload and returns the reply payload in the caller's
        /// buffer.
        /// </summary>
        public int API_ISO14443B_HALT(byte[] serial_id, byte[] outdata, ref int outlen, ref byte errCode) {
            return Function((byte)device_addr, 0x0E, serial_id, serial_id.Length, outdata, ref outlen, ref errCode);
        }

        /// <summary>
        /// Sends all of transfer_data as the payload; Function zeroes the caller's outdata before
        /// copying the reply into it.
        /// </summary>
        public int API_ISO14443B_Transfer_Command(byte[] transfer_data, byte[] outdata, ref int outlen, ref byte errCode) {
            return Function((byte)device_addr, 0x0E, transfer_data, transfer_data.Length, outdata, ref outlen, ref errCode);

        }

    }
}
