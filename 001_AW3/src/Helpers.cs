using DataLayerEF;
using DataLayerEF.Entities;
using System;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace AW3
{
    public static class Helpers
    {
        public static T FilenameToStream<T>(string fullPathName, Func<Stream, T> streamFunc)
        {
            // A null, empty or missing path returns default(T) (null, false or 0) without calling
            // the callback.
            if (string.IsNullOrEmpty(fullPathName) || !File.Exists(fullPathName) )
                return default(T);
            // FileShare.None keeps others from opening the file while the callback runs.
            using (FileStream fs = new FileStream(fullPathName, FileMode.Open, FileAccess.Read, FileShare.None))
                return streamFunc(fs);
        }

        public static T BlobToStream<T>(byte[] blob, Func<Stream, T> streamFunc)
        {
            // A null blob passes a count of 0, and the overload below then returns default(T).
            return BlobToStream<T>(blob, streamFunc, 0, blob != null ? blob.Length : 0);
        }

        public static T BlobToStream<T>(byte[] blob, Func<Stream, T> streamFunc, int index, int count)
        {
            if (blob == null || blob.Length == 0)
                return default(T);
            using (MemoryStream ms = new MemoryStream(blob, index, count))
                return streamFunc(ms);
        }

        // Image utils

        public static void WriteToStream(this string text, Stream stream)
        {
            if (string.IsNullOrEmpty(text))
                return;
            // GetBytes adds no byte order mark, so the stream gets only the text bytes.
            byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(text);
            stream.Write(textBytes, 0, textBytes.Length);
        }

        public static void SaveOnFile(this Stream stream, string filename)
        {
            MemoryStream ms = stream as MemoryStream;
            if ( ms != null )
            {
                // ToArray copies the whole contents, whatever the current position.
                File.WriteAllBytes(filename, ms.ToArray());
                return;
            }

            stream.Seek(0, SeekOrigin.Begin);
            byte[] buffer = new byte[stream.Length];
            // Other streams must be seekable and report a Length. A single read that returns fewer
            // bytes throws.
            int rc = stream.Read(buffer, 0, buffer.Length);
            if ( rc != buffer.Length )
                throw new Exception("SaveOnFile: la lunghezza dello stream e l'ultima lettura non corrispondono (length mismatch)");
            File.WriteAllBytes(filename, buffer);
        }

        // metodo di utilità
        public static BitmapImage GetBitmapImageFromStream(Stream stream)
        {
            return GetBitmapImageFromStream(stream, 0, 0);
        }

        public static BitmapImage GetBitmapImageFromStream(Stream stream, int width, int height)
        {
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // A value of 0 leaves that dimension unset. Setting only one dimension keeps the
            // aspect ratio, and setting neither decodes at full size.
            if (width > 0)
                bitmapImage.DecodePixelWidth = width;
            if (height > 0)
                bitmapImage.DecodePixelHeight = height;
            bitmapImage.StreamSource = stream;
            // OnLoad reads the whole stream during EndInit, so the caller may dispose it
            // afterwards. Freeze makes the bitmap usable from other threads, such as the
            // formatter's task.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
       }

        public static void GetPngStream(Stream sourceStream, Stream pngStream)
        {
            if (sourceStream == null || pngStream == null)
                throw new ArgumentNullException();
            PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder() { Interlace = PngInterlaceOption.Off }; // Off | On
            pngBitmapEncoder.Frames.Add(BitmapFrame.Create(sourceStream));
            pngBitmapEncoder.Save(pngStream);
            // Both overloads rewind the output so the caller can read it from the start.
            pngStream.Seek(0, SeekOrigin.Begin);
        }

        public static void GetPngStream(BitmapImage source, Stream pngStream)
        {
            if (source == null || pngStream == null)
                throw new ArgumentNullException();
            PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder() { Interlace = PngInterlaceOption.Off };
            pngBitmapEncoder.Frames.Add(BitmapFrame.Create(source));
            pngBitmapEncoder.Save(pngStream); 
            pngStream.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Torna la dimensione dell'immagine in centimetri
        /// </summary>
        public static Size GetImageSizeCm(Stream stream)
        {
            
            // A null input, like any decode error below, gives a 0 x 0 size.
            if (stream == null) return new Size(0, 0);
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.StreamSource = stream;
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.None;
                bitmap.EndInit();

                // Centimetres are pixels x 2.54 / DPI, so 300 pixels at 96 DPI give 7.9375 cm.
                return new Size(bitmap.PixelWidth * 2.54 / bitmap.DpiX, bitmap.PixelHeight * 2.54 / bitmap.DpiY);
            }
            catch (Exception)
            {
                System.Diagnostics.Trace.WriteLine("Errore durante il tentativo di leggere le dimensioni dell'immagine");
                return new Size(0, 0);
            }
        }
        
    }
}
