using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace HF_Reader {
    /// <summary>
    /// The UDP link used to find networked readers: it broadcasts to the readers' port and
    /// collects their replies.
    /// </summary>
    public class UDP {
        private const int RECEIVE_TIMEOUT = 500;  // ms to wait for the next reply

        private UdpClient client;
        private int remotePort;

        public UDP(string localIp, int remotePort) {
            this.remotePort = remotePort;
            client = new UdpClient(new IPEndPoint(IPAddress.Parse(localIp), 0));
            client.EnableBroadcast = true;
            client.Client.ReceiveTimeout = RECEIVE_TIMEOUT;
        }

        /// <summary>
        /// The IPv4 address of the first adapter that is not down nor a loopback, or "" when there is none.
        /// </summary>
        public static string GetUsedNetworkAdapterIP() {
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces()) {
                if (adapter.OperationalStatus == OperationalStatus.Down || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                foreach (UnicastIPAddressInformation addr in adapter.GetIPProperties().UnicastAddresses) {
                    if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                        return addr.Address.ToString();
                }
            }
            return "";
        }

        public void Send(byte[] data, int length) {
            client.Send(data, length, new IPEndPoint(IPAddress.Broadcast, remotePort));
        }

        /// <summary>
        /// The next reply, or null when none comes within the timeout.
        /// </summary>
        public byte[] Receive() {
            try {
                IPEndPoint remote = null;
                return client.Receive(ref remote);
            } catch (SocketException) {
                return null;
            }
        }
    }
}
