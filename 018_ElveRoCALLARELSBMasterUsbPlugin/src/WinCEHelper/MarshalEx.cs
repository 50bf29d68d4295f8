/*
 * The marshalling helpers the USB plug-in's CE classes call, each the
 * System.Runtime.InteropServices.Marshal call of the same meaning; local memory (LocalAlloc on CE)
 * comes from the process heap (AllocHGlobal), and a string is read in the platform's character set.
 */
using System;
using System.Runtime.InteropServices;

namespace ElveRo.CALLAREL.WinCEHelper
{
    public static class MarshalEx
    {
        public static IntPtr AllocHLocal(int cb)
        {
            return Marshal.AllocHGlobal(cb);
        }

        public static IntPtr AllocHLocal(uint cb)
        {
            return Marshal.AllocHGlobal((int)cb);
        }

        public static void FreeHLocal(IntPtr hMem)
        {
            Marshal.FreeHGlobal(hMem);
        }

        public static void StructureToPtr(object structure, IntPtr ptr, bool fDeleteOld)
        {
            Marshal.StructureToPtr(structure, ptr, fDeleteOld);
        }

        public static int SizeOf(object structure)
        {
            return Marshal.SizeOf(structure);
        }

        public static byte ReadByte(IntPtr ptr, int ofs)
        {
            return Marshal.ReadByte(ptr, ofs);
        }

        public static ushort ReadUInt16(IntPtr ptr, int ofs)
        {
            return (ushort)Marshal.ReadInt16(ptr, ofs);
        }

        public static int ReadInt32(IntPtr ptr, int ofs)
        {
            return Marshal.ReadInt32(ptr, ofs);
        }

        public static uint ReadUInt32(IntPtr ptr, int ofs)
        {
            return (uint)Marshal.ReadInt32(ptr, ofs);
        }

        public static byte[] ReadByteArray(IntPtr ptr, int ofs, int len)
        {
            byte[] bytes = new byte[len];
            Marshal.Copy(new IntPtr(ptr.ToInt64() + ofs), bytes, 0, len);
            return bytes;
        }

        public static void WriteUInt32(IntPtr ptr, int ofs, uint val)
        {
            Marshal.WriteInt32(ptr, ofs, (int)val);
        }

        public static void Copy(IntPtr source, byte[] destination, int startIndex, int length)
        {
            Marshal.Copy(source, destination, startIndex, length);
        }

        public static void Copy(byte[] source, int startIndex, IntPtr destination, int length)
        {
            Marshal.Copy(source, startIndex, destination, length);
        }

        public static IntPtr StringToHGlobalUni(string s)
        {
            return Marshal.StringToHGlobalUni(s);
        }

        public static string PtrToStringAuto(IntPtr ptr)
        {
            return Marshal.PtrToStringAuto(ptr);
        }
    }
}
