/*
 * Defines the packed reader settings block and converts it to and from raw bytes by marshalling
 * through a temporary unmanaged buffer, which the finally blocks free on every path.
 */
using System;
using System.Runtime.InteropServices;

namespace HF_Reader {
    /// <summary>
    /// The settings block that a networked reader sends in reply to the UDP search, and its mapping
    /// to and from bytes.
    /// </summary>
    public static class SEC {
        /// <summary>
        /// Pack = 1 with fixed-size arrays gives a 10-byte layout with no padding: six MAC bytes
        /// followed by four address bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CFGBody {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] MAC;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] LocalIP;
        }

        public static object BytesToStruct(byte[] bytes, Type type) {
            int size = Marshal.SizeOf(type);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try {
                // Input longer than the struct is cut to the struct's size. The marshaller builds
                // a managed struct with its own arrays, so the buffer can be freed straight
                // afterwards.
                Marshal.Copy(bytes, 0, buffer, Math.Min(size, bytes.Length));
                return Marshal.PtrToStructure(buffer, type);
            } finally {
                Marshal.FreeHGlobal(buffer);
            }
        }

        public static byte[] StructToBytes(object structure) {
            int size = Marshal.SizeOf(structure);
            byte[] bytes = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try {
                // false because the freshly allocated buffer holds no earlier structure whose
                // contents would need releasing.
                Marshal.StructureToPtr(structure, buffer, false);
                Marshal.Copy(buffer, bytes, 0, size);
                return bytes;
            } finally {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
