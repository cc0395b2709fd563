// Stand-in for the HF RFID reader, a device that is not here. It speaks RFID.cs's frames over a
// serial port (the device end of a socat pseudo-terminal pair) and over TCP, answers the UDP search
// and the IP change on port 1524, and holds a small field of cards whose state the commands change:
// one ISO14443A/Mifare/Ultralight card, one CPU/ISO14443B card and two ISO15693 cards.
// Settings: serial=DEV peer=DEV tcp=PORT ip=A.B.C.D (peer is the program's end, registered in
// HKLM\Hardware\DeviceMap\SerialComm; ip is the address the search reports).
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace HF_Reader {
    class Failure : Exception {
        public byte Code;
        public Failure(byte code) { Code = code; }
    }

    class Vicc {
        public byte[] Uid;
        public byte[] Mem = new byte[28 * 4];
        public bool[] Locked = new bool[28];
        public byte Dsfid, Afi;
        public bool DsfidLocked, AfiLocked;
        public int State;  // READY, QUIET or SELECTED
    }

    class StandInReader {
        const byte E_NOCARD = 0x01, E_CRC = 0x02, E_PARAM = 0x03, E_AUTH = 0x04, E_LOCKED = 0x05, E_CMD = 0x06;
        const int READY = 0, QUIET = 1, SELECTED = 2;
        static readonly uint[] SPEEDS = { 13, 14, 15, 0x1001, 0x1002 };  // termios B9600 to B115200

        static Dictionary<string, string> settings = new Dictionary<string, string>();
        static object field = new object();
        static byte address = 0, baudIndex = 0;
        static byte[] serialNumber = { 0x20, 0x26, 0x12, 0x15, 0x00, 0x00, 0x00, 0x01 };
        static byte[] mac = { 0x02, 0x00, 0x5E, 0x10, 0x00, 0x01 };
        static byte[] reportedIp;
        static Random random = new Random();

        static byte[] aUid = { 0xE5, 0x3A, 0x7C, 0x19 };
        static byte[] aMem = new byte[64 * 16];
        static byte[] aKey = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
        static bool aHalted;
        static byte[] ats = { 0x06, 0x77, 0x77, 0x81, 0x02, 0x80 };
        static byte[] pupi = { 0x11, 0x22, 0x33, 0x44 };
        static bool cpuActive, bActive, bHalted;
        static Vicc[] viccs = {
            new Vicc { Uid = new byte[] { 0x11, 0x22, 0x33, 0x44, 0x01, 0x04, 0x07, 0xE0 } },
            new Vicc { Uid = new byte[] { 0x55, 0x66, 0x77, 0x88, 0x01, 0x04, 0x07, 0xE0 } } };

        [DllImport("libc")] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] static extern uint cfgetospeed(byte[] termios);

        static void Main(string[] args) {
            foreach (string arg in args) {
                settings[arg.Split('=')[0]] = arg.Substring(arg.IndexOf('=') + 1);
            }
            reportedIp = IPAddress.Parse(settings["ip"]).GetAddressBytes();
            SerialPort port = new SerialPort(settings["serial"], 9600);
            port.Open();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Hardware\\DeviceMap\\SerialComm"))
                key.SetValue("stand-in", settings["peer"]);
            TcpListener listener = new TcpListener(IPAddress.Any, int.Parse(settings["tcp"]));
            listener.Start();
            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 1524));
            new Thread(() => ServeUdp(udp)).Start();
            new Thread(() => { while (true) { TcpClient client = listener.AcceptTcpClient(); new Thread(() => ServeTcp(client)).Start(); } }).Start();
            Console.WriteLine("ready");
            ServeSerial(port);
        }

        /// <summary>
        /// A frame reaches the reader only when the program's end of the line runs at the reader's
        /// baud rate; at any other rate it would arrive garbled, so it is dropped.
        /// </summary>
        static bool PeerAtReaderBaud() {
            int fd = open(settings["peer"], 0x900);  // O_RDONLY | O_NOCTTY | O_NONBLOCK
            byte[] termios = new byte[64];
            bool same = fd >= 0 && tcgetattr(fd, termios) == 0 && cfgetospeed(termios) == SPEEDS[baudIndex];
            close(fd);
            return same;
        }

        static void ServeSerial(SerialPort port) {
            List<byte> buffer = new List<byte>();
            byte[] chunk = new byte[256];
            port.ReadTimeout = 300;
            while (true) {
                try {
                    buffer.AddRange(chunk.Take(port.Read(chunk, 0, chunk.Length)));
                } catch (TimeoutException) {
                    buffer.Clear();  // an unfinished frame is dropped
                }
                byte[] frame;
                while ((frame = NextFrame(buffer)) != null) {
                    byte[] reply = PeerAtReaderBaud() ? Handle(frame) : null;
                    if (reply != null)
                        port.Write(reply, 0, reply.Length);
                }
            }
        }

        static void ServeTcp(TcpClient client) {
            client.NoDelay = true;
            using (NetworkStream stream = client.GetStream()) {
                List<byte> buffer = new List<byte>();
                byte[] chunk = new byte[256];
                int n;
                while ((n = stream.Read(chunk, 0, chunk.Length)) > 0) {
                    buffer.AddRange(chunk.Take(n));
                    byte[] frame;
                    while ((frame = NextFrame(buffer)) != null) {
                        byte[] reply = Handle(frame);
                        if (reply != null) {
                            // As from a serial-to-network bridge, the reply leaves in two segments.
                            stream.Write(reply, 0, 3);
                            Thread.Sleep(20);
                            stream.Write(reply, 3, reply.Length - 3);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// "SERH" is answered with the CFGBody bytes (MAC, then IP); "SETI" with a CFGBody that
        /// names this reader's MAC sets the IP it reports from then on.
        /// </summary>
        static void ServeUdp(UdpClient udp) {
            while (true) {
                IPEndPoint sender = null;
                byte[] packet = udp.Receive(ref sender);
                string command = Encoding.ASCII.GetString(packet, 0, Math.Min(4, packet.Length));
                lock (field) {
                    if (command == "SERH") {
                        byte[] cfg = mac.Concat(reportedIp).ToArray();
                        udp.Send(cfg, cfg.Length, sender);
                    } else if (command == "SETI" && packet.Length >= 14 && packet.Skip(4).Take(6).SequenceEqual(mac)) {
                        reportedIp = packet.Skip(10).Take(4).ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Takes the next whole frame, AA addr len cmd data crc BB, off the buffer, dropping what
        /// comes before its AA; null while none is whole.
        /// </summary>
        static byte[] NextFrame(List<byte> buffer) {
            int start = buffer.IndexOf(0xAA);
            buffer.RemoveRange(0, start < 0 ? buffer.Count : start);
            if (buffer.Count < 3 || buffer.Count < buffer[2] + 5)
                return null;
            byte[] frame = buffer.Take(buffer[2] + 5).ToArray();
            buffer.RemoveRange(0, frame.Length);
            return frame;
        }

        static byte Crc(byte[] frame, int start, int end) {
            byte crc = 0;
            for (int i = start; i < end; i++)
                crc ^= frame[i];
            return crc;
        }

        /// <summary>
        /// The reply to one frame, or null for a frame addressed to another reader. The reply has
        /// the request's shape with a status byte in the command's place: 0 and the data, or 1 and
        /// the error code.
        /// </summary>
        static byte[] Handle(byte[] frame) {
            byte status = 0;
            byte[] data;
            lock (field) {
                if (frame[1] != address && frame[1] != 0 || frame[frame.Length - 1] != 0xBB)
                    return null;
                try {
                    if (Crc(frame, 1, frame.Length - 2) != frame[frame.Length - 2])
                        throw new Failure(E_CRC);
                    data = Execute(frame[3], frame.Skip(4).Take(frame[2] - 1).ToArray());
                } catch (Failure f) {
                    status = 1;
                    data = new[] { f.Code };
                } catch (Exception) {
                    status = 1;
                    data = new[] { E_PARAM };
                }
            }
            if (data.Length == 0)
                data = new byte[] { 0 };
            byte[] reply = new byte[] { 0xAA, address, (byte)(data.Length + 1), status }.Concat(data).Concat(new byte[] { 0, 0xBB }).ToArray();
            reply[reply.Length - 2] = Crc(reply, 1, reply.Length - 2);
            return reply;
        }

        static byte[] Execute(byte cmd, byte[] d) {
            switch (cmd) {
                case 0x80: address = d[0]; return new byte[0];
                case 0x81:
                    if (d[0] >= SPEEDS.Length)
                        throw new Failure(E_PARAM);
                    baudIndex = d[0];
                    return new byte[0];
                case 0x82: serialNumber = d.Take(8).ToArray(); return new byte[0];
                case 0x83: return new byte[] { 0 }.Concat(serialNumber).ToArray();
                case 0x86: return Encoding.ASCII.GetBytes("HF STAND-IN V1.0");
                case 0x88: case 0x89: case 0x8E: return new byte[0];
                // ISO14443A, Mifare and Ultralight
                case 0x03: WakeA(d[0]); return new byte[] { 0x04, 0x00 };
                case 0x04: WakeA(0x52); return new byte[] { 0 }.Concat(aUid).ToArray();
                case 0x05:
                    if (!d.SequenceEqual(aUid))
                        throw new Failure(E_NOCARD);
                    return new byte[] { 0x08 };
                case 0x06: WakeA(0x52); aHalted = true; return new byte[0];
                case 0x25:
                    WakeA(d[0]);
                    aHalted = d[1] != 0;
                    return new byte[] { 0 }.Concat(aUid).ToArray();
                case 0x20:
                    if (d.Length == 3) {
                        WakeA(0x52);
                        return aMem.Skip(d[2] * 4).Take(4).ToArray();
                    }
                    Authenticate(d[0], d.Skip(3).Take(6), d[2], d[1]);
                    return aUid.Concat(aMem.Skip(d[2] * 16).Take(d[1] * 16)).ToArray();
                case 0x21:
                    if (d.Length == 7) {
                        WakeA(0x52);
                        Array.Copy(d, 3, aMem, d[2] * 4, 4);
                        return new byte[0];
                    }
                    Authenticate(d[0], d.Skip(3).Take(6), d[2], d[1]);
                    Array.Copy(d, 9, aMem, d[2] * 16, d[1] * 16);
                    return aUid;
                case 0x22:
                    Authenticate(d[0], d.Skip(2).Take(6), d[1], 1);
                    WriteValue(d[1], BitConverter.ToInt32(d, 8));
                    return aUid;
                case 0x23:
                case 0x24:
                    Authenticate(d[0], d.Skip(2).Take(6), d[1], 1);
                    byte[] block = aMem.Skip(d[1] * 16).Take(16).ToArray();
                    int value = BitConverter.ToInt32(block, 0);
                    if (value != ~BitConverter.ToInt32(block, 4) || value != BitConverter.ToInt32(block, 8))
                        throw new Failure(E_PARAM);
                    value += (cmd == 0x24 ? 1 : -1) * BitConverter.ToInt32(d, 8);
                    WriteValue(d[1], value);
                    return aUid.Concat(BitConverter.GetBytes(value)).ToArray();
                // CPU card
                case 0x27: cpuActive = true; return ats;
                case 0x29: ResetField(); return new byte[0];
                case 0x28:
                    if (!cpuActive)
                        throw new Failure(E_NOCARD);
                    return Apdu(d.Skip(2).Take(d[1]).ToArray());
                // ISO14443B
                case 0x09:
                case 0x0A:
                    if (bHalted)
                        throw new Failure(E_NOCARD);
                    return new byte[] { 0x50 }.Concat(pupi).Concat(new byte[] { 0, 0, 0, 0, 0x00, 0x81, 0x71 }).ToArray();
                case 0x0B:
                    if (bHalted || !d.SequenceEqual(pupi))
                        throw new Failure(E_NOCARD);
                    bActive = true;
                    return new byte[] { 0 };
                case 0x0C: ResetField(); return new byte[0];
                case 0x0E:
                    if (d.Length == 4) {
                        if (bHalted || !d.SequenceEqual(pupi))
                            throw new Failure(E_NOCARD);
                        bHalted = true;
                        bActive = false;
                        return new byte[0];
                    }
                    if (!bActive)
                        throw new Failure(E_NOCARD);
                    return Apdu(d.Skip(1).Take(d[0]).ToArray());
                // ISO15693
                case 0x10:
                    Vicc[] found = viccs.Where(v => v.State != QUIET).ToArray();
                    if (found.Length == 0)
                        throw new Failure(E_NOCARD);
                    return new[] { (byte)found.Length }.Concat(found.SelectMany(v => new byte[] { 0, v.Dsfid }.Concat(v.Uid))).ToArray();
                case 0x11: {
                    Vicc v = Target(d[0], d, 3);
                    CheckBlocks(d[1], d[2]);
                    return new byte[] { 0 }.Concat(v.Mem.Skip(d[1] * 4).Take(d[2] * 4)).ToArray();
                }
                case 0x12: {
                    Vicc v = Target(d[0], d, 3);
                    CheckBlocks(d[1], d[2]);
                    byte[] blocks = d.Skip(Addressed(d[0]) ? 11 : 3).ToArray();
                    if (blocks.Length < d[2] * 4)
                        throw new Failure(E_PARAM);
                    if (v.Locked.Skip(d[1]).Take(d[2]).Any(l => l))
                        throw new Failure(E_LOCKED);
                    Array.Copy(blocks, 0, v.Mem, d[1] * 4, d[2] * 4);
                    return new byte[0];
                }
                case 0x13: {
                    Vicc v = Target(d[0], d, 2);
                    CheckBlocks(d[1], 1);
                    if (v.Locked[d[1]])
                        throw new Failure(E_LOCKED);
                    v.Locked[d[1]] = true;
                    return new byte[0];
                }
                case 0x14: ByUid(d, 1).State = QUIET; return new byte[0];
                case 0x15: {
                    Vicc v = ByUid(d, 1);
                    foreach (Vicc other in viccs.Where(o => o.State == SELECTED))
                        other.State = READY;
                    v.State = SELECTED;
                    return new byte[0];
                }
                case 0x16: Target(d[0], d, 1).State = READY; return new byte[0];
                case 0x17: {
                    Vicc v = Target(d[0], d, 2);
                    if (v.AfiLocked)
                        throw new Failure(E_LOCKED);
                    v.Afi = d[1];
                    return new byte[0];
                }
                case 0x18: Target(d[0], d, 1).AfiLocked = true; return new byte[0];
                case 0x19: {
                    Vicc v = Target(d[0], d, 2);
                    if (v.DsfidLocked)
                        throw new Failure(E_LOCKED);
                    v.Dsfid = d[1];
                    return new byte[0];
                }
                case 0x1A: Target(d[0], d, 1).DsfidLocked = true; return new byte[0];
                case 0x1B: return new byte[] { 0 }.Concat(SystemInfo(Target(d[0], d, 1))).ToArray();
                case 0x1C: {
                    Vicc v = Target(d[0], d, 3);
                    CheckBlocks(d[1], d[2]);
                    return new byte[] { 0 }.Concat(v.Locked.Skip(d[1]).Take(d[2]).Select(l => (byte)(l ? 1 : 0))).ToArray();
                }
                case 0x1D: {
                    // A raw ISO15693 request: flags, command code, then the UID when addressed.
                    byte[] request = d.Skip(1).Take(d[0]).ToArray();
                    if (request[1] == 0x2B)
                        return new byte[] { 0 }.Concat(SystemInfo(Target(request[0], request, 2))).ToArray();
                    return new byte[] { 0x01, 0x01 };  // error flag: command not supported
                }
            }
            throw new Failure(E_CMD);
        }

        /// <summary>
        /// REQA (0x26) wakes an idle card only; WUPA (0x52) also wakes a halted one.
        /// </summary>
        static void WakeA(byte mode) {
            if (aHalted && mode != 0x52)
                throw new Failure(E_NOCARD);
            aHalted = false;
        }

        /// <summary>
        /// Bit 1 of the Mifare mode picks the request (0 idle, 1 all); both keys are FF FF FF FF FF FF.
        /// </summary>
        static void Authenticate(byte mode, IEnumerable<byte> key, int block, int count) {
            WakeA((mode & 0x02) == 0 ? (byte)0x26 : (byte)0x52);
            if (!key.SequenceEqual(aKey))
                throw new Failure(E_AUTH);
            if (count < 1 || block + count > 64)
                throw new Failure(E_PARAM);
        }

        /// <summary>
        /// A Mifare value block: the value, its inverse and the value again, then the address
        /// byte, its inverse, the address and its inverse.
        /// </summary>
        static void WriteValue(int block, int value) {
            byte addr = (byte)block;
            byte[] bytes = BitConverter.GetBytes(value).Concat(BitConverter.GetBytes(~value)).Concat(BitConverter.GetBytes(value))
                .Concat(new byte[] { addr, (byte)~addr, addr, (byte)~addr }).ToArray();
            Array.Copy(bytes, 0, aMem, block * 16, 16);
        }

        /// <summary>
        /// Switching the field off and on resets every card to its idle state.
        /// </summary>
        static void ResetField() {
            aHalted = cpuActive = bActive = bHalted = false;
            foreach (Vicc v in viccs)
                v.State = READY;
        }

        static byte[] Apdu(byte[] apdu) {
            if (apdu.Length >= 4 && apdu[1] == 0xA4)
                return new byte[] { 0x90, 0x00 };
            if (apdu.Length == 5 && apdu[1] == 0x84) {
                byte[] challenge = new byte[apdu[4]];
                random.NextBytes(challenge);
                return challenge.Concat(new byte[] { 0x90, 0x00 }).ToArray();
            }
            return new byte[] { 0x6D, 0x00 };
        }

        static bool Addressed(byte flags) {
            return (flags & 0x24) == 0x20;
        }

        static Vicc ByUid(byte[] d, int at) {
            Vicc v = viccs.FirstOrDefault(c => c.Uid.SequenceEqual(d.Skip(at).Take(8)));
            if (v == null)
                throw new Failure(E_NOCARD);
            return v;
        }

        /// <summary>
        /// The card a request acts on: the one it names by UID when addressed, else the selected
        /// one when the select flag (0x10) is set, else the first that is not quiet.
        /// </summary>
        static Vicc Target(byte flags, byte[] d, int uidAt) {
            if (Addressed(flags))
                return ByUid(d, uidAt);
            Vicc v = viccs.FirstOrDefault(c => (flags & 0x10) != 0 ? c.State == SELECTED : c.State != QUIET);
            if (v == null)
                throw new Failure(E_NOCARD);
            return v;
        }

        static void CheckBlocks(int block, int count) {
            if (count < 1 || block + count > 28)
                throw new Failure(E_PARAM);
        }

        static byte[] SystemInfo(Vicc v) {
            return new byte[] { 0x0F }.Concat(v.Uid).Concat(new byte[] { v.Dsfid, v.Afi, 27, 3, 0x01 }).ToArray();
        }
    }
}
