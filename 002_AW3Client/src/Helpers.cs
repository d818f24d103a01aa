/*
 * Extension methods that move text into and out of streams as UTF-8 bytes.
 */
using System;
using System.Text;
using System.IO;

namespace AW3Client
{
    public static class Helpers
    {
        public static void WriteToStream(this String text, Stream stream)
        {
            // Null or empty text writes no bytes.
            if (String.IsNullOrEmpty(text)) return;
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static string GetString(this Stream stream)
        {
            // The buffer is sized from stream.Length, so the stream must report its length.
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
