/*
 * Copies everything from one stream to another in 4096-byte chunks, then flushes the output.
 */
using System.IO;

public class WMUtilStream
{
    public static void CopyStream(Stream input, Stream output)
    {
        const int bufferSize = 4096;
        int readLen = 0;
        byte[] buffer = new byte[bufferSize];
        while ((readLen = input.Read(buffer, 0, bufferSize)) > 0)
        {
            output.Write(buffer, 0, readLen);
        }

        output.Flush();
    }
}
