using System;
using System.Runtime.InteropServices;

namespace QuariVik.Thumbs
{
    /// <summary>
    /// Converts the database's structs to and from the bytes stored in the file (their marshalled
    /// layout, as Marshal.SizeOf gives it).
    /// </summary>
    public static class ThumbDBService
    {
        public static T FromBytes<T>(byte[] buffer) where T : struct
        {
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }

        public static byte[] GetBytes<T>(this T structure) where T : struct
        {
            byte[] buffer = new byte[Marshal.SizeOf(typeof(T))];
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(structure, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            return buffer;
        }
    }
}
