/*
 * Web API formatter that writes one Category as a response body in five media types: its Picture
 * bytes as JPEG, the same picture re-encoded as PNG through Helpers, a quoted CSV line, a text
 * line or an HTML div. It only writes, and reading is refused. Inside a started Task it reads the
 * chosen media type from the content headers, writes to the response stream and then adds an
 * X-CategoryName header. A null value or a null Picture ends in an empty task, so even the text
 * types then give no body.
 */
using AW3.Controllers;
using DataLayerEF.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Web;
using System.IO;
using System.Threading.Tasks;
using System.Net;
using System.Windows;
using System.Windows.Media.Imaging;

namespace AW3
{
    public class CategoryFormatter : MediaTypeFormatter
    {

        /// <summary>
        /// Content negotiation picks one of these five types for a Category, and the switch below
        /// handles exactly these names.
        /// </summary>
        public CategoryFormatter()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("image/png"));
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("image/jpeg"));
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/csv"));
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/plain"));
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
        }

        public override bool CanReadType(Type type)
        {
            return false;
        }

        public override Task<object> ReadFromStreamAsync(Type type, Stream stream, HttpContentHeaders contentHeaders, IFormatterLogger formatterLogger)
        {
            throw new NotSupportedException();
        }

        public override bool CanWriteType(Type type)
        {
            // Only Category: other types, such as the list of categories, go to the formatters
            // that can write them.
            return type == typeof(Category);
        }

        public override Task WriteToStreamAsync(Type type, object value, Stream stream, HttpContentHeaders contentHeaders, TransportContext transportContext)
        {
            Category category = value as Category;
            if (category == null || category.Picture == null)
            {
                // A started no-op task meets the Task contract while writing nothing.
                Task empty = new Task(() => { });
                empty.Start();
                return empty;
            }

            // Avvio un task per scrivere asincronamente il risultato
            Task t = new Task(() =>
            {
                bool isThumb = false;
                // Matched by exact name. A media type outside the five cases writes no body but
                // still gets the header.
                switch( contentHeaders.ContentType.MediaType )
                {
                    case "image/jpeg":
                        // The stored bytes go out unchanged, and their format is not checked.
                        byte[] buff = category.Picture;
                        stream.Write(buff, 0, buff.Length);
                        break;
                    case "image/png":
                        Func<Stream, bool> writeStreamFunc = (st) =>
                        {
                            using (MemoryStream pngStream = new MemoryStream())
                            {
                                Size originalSize = Helpers.GetImageSizeCm(st);
                                // Measuring decodes the whole stream and leaves it at its end.
                                // Without the rewind, the bitmap decode below would find no data.
                                st.Seek(0, SeekOrigin.Begin);

                                int width = 0, height = 0;
                                if (isThumb)
                                {
                                    width = 50; // presa a caso
                                    // Keeps the aspect ratio: a 10 x 5 cm picture gives a 50 x 25
                                    // pixel thumbnail. With width and height left at 0, the image
                                    // is decoded at full size.
                                    height = (int)(width * originalSize.Height / originalSize.Width);
                                }
                                BitmapImage bitmap = Helpers.GetBitmapImageFromStream(st, width, height);
                                Helpers.GetPngStream(bitmap, pngStream);
                                pngStream.Seek(0, SeekOrigin.Begin);
                                pngStream.CopyTo(stream);
                            }
                            return true;
                        };

                        // Converte la foto dai bytes in uno Stream
                        // The bool result is ignored. An empty picture array makes BlobToStream
                        // return false and write nothing.
                        Helpers.BlobToStream<bool>(category.Picture, writeStreamFunc);
                        break;
                    case "text/csv":
                        string[] fields = { category.CategoryID.ToString(), category.CategoryName, category.Description };
                        // Edits the array in place, so the join below sees the quoted fields.
                        this.Quote(fields);
                        string csvLine = string.Join(",", fields);
                        csvLine.WriteToStream(stream);
                        break;
                    case "text/plain":
                        // Unlike the HTML case, the values are written without encoding.
                        string txtLine = string.Format("Category: {0} - Name: {1} - Description: {2}", category.CategoryID.ToString(), category.CategoryName, category.Description);
                        txtLine.WriteToStream(stream);
                        break;
                    case "text/html":
                        // The name and description are HTML-encoded, and the numeric ID needs no
                        // encoding.
                        string htmlLine = string.Format("<div class='itemCategory'>Id: {0} - Name: {1} - Description: {2}</div>", category.CategoryID.ToString(), HttpUtility.HtmlEncode(category.CategoryName), HttpUtility.HtmlEncode(category.Description));
                        htmlLine.WriteToStream(stream);
                        break;
                }

                // Runs after the body is written, inside the task.
                contentHeaders.Add("X-CategoryName", category.CategoryName);
            });
            t.Start();
            return t;
        }

        private void Quote(string[] fields)
        {
            // Each field, with null taken as empty, has its inner quotes doubled and is wrapped in
            // quotes: Sea "food" becomes "Sea ""food""", and null becomes "".
            for (int idx = 0; idx < fields.Length; idx++)
            {
                // Double +"
                fields[idx] = (fields[idx] ?? string.Empty).Replace("\"", "\"\"");
                // Inserisco "
                fields[idx] = "\"" + fields[idx] + "\"";
            }
        }
    }
}
