/*
 * Converts COM and .NET streams into byte arrays. ReadIStream copies a whole IStream into one
 * array. LoadIconsFromStream walks the directory of an .ico-format stream and returns each image's
 * width together with its raw bytes.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Jallavik.Client.DatabaseAddinCommons
{
    public static class SharedFunctions
    {
        public static byte[] ReadIStream(IStream stream)
        {
            System.Runtime.InteropServices.ComTypes.STATSTG statstg;
            stream.Stat(out statstg, 0);

            // Stat reports the size as a 64-bit value; the cast to int assumes the stream fits in
            // an array.
            int length = (int)statstg.cbSize;

            // An empty stream gives null, not an empty array.
            if (length == 0)
                return null;

            var buffer = new byte[length];
            // Read needs a place to store the count of bytes read. This int-sized buffer receives
            // that count and is freed without being examined.
            System.IntPtr pIntBuffer = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
            stream.Read(buffer, length, pIntBuffer);
            Marshal.FreeCoTaskMem(pIntBuffer);
            return buffer;
        }

        public static System.Array LoadIconsFromStream(Stream stream)
        {
            var reader = new BinaryReader(stream);
            reader.ReadInt16();
            reader.ReadInt16();
            var count = reader.ReadInt16();
            // Row 0 holds the widths and row 1 the image bytes. For example, a count of 2 gives a
            // 2×2 array, where [0,1] is the second image's width and [1,1] its bytes.
            var arr = System.Array.CreateInstance(typeof(object), 2, count);
            for (int i = 0; i < count; ++i)
            {
                var width = reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadInt16();
                reader.ReadInt16();
                var dwBytesInRes = reader.ReadInt32();
                var dwImageOffset = reader.ReadInt32();
                // Each image is read at its absolute offset, and the position is then restored so
                // the next 16-byte directory entry is read in sequence.
                long pos = stream.Position;
                stream.Position = dwImageOffset;
                var bytes = new byte[dwBytesInRes];
                stream.Read(bytes, 0, dwBytesInRes);
                stream.Position = pos;
                arr.SetValue(width, 0, i);
                arr.SetValue(bytes, 1, i);
            }
            return arr;
        }
    }
}
