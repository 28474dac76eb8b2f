/*
 * Compresses UTF-8 text with zlib and carries the result as Base64 text, since EDTcpClient sends it
 * as a string; DecompressString reverses it and throws ZStreamException when the input is not such
 * data.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using ComponentAce.Compression.Libs.zlib;

namespace Stringcp.Compress
{
    public class ZlibCompress
    {
        public static string CompressString(string text)
        {
            var output = new MemoryStream();
            using (var z = new ZLibStream(output, CompressionLevel.Optimal))
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                z.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(output.ToArray());
        }

        public static string DecompressString(string compressed)
        {
            try
            {
                var output = new MemoryStream();
                using (var z = new ZLibStream(new MemoryStream(Convert.FromBase64String(compressed)), CompressionMode.Decompress))
                {
                    WMUtilStream.CopyStream(z, output);
                }
                return Encoding.UTF8.GetString(output.ToArray());
            }
            catch (Exception e) when (e is FormatException || e is InvalidDataException)
            {
                throw new ZStreamException("not zlib data: " + e.Message);
            }
        }
    }
}
