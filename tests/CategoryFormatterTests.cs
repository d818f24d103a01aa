/*
 * Checks the site's Category formatter and the Helpers stream utilities by exact bytes and
 * headers. Each formatter test passes a Category to Write, which gives the formatter a fresh
 * header set with the chosen media type and decodes what it writes to a memory stream as UTF-8.
 * The Helpers tests create and delete their own temporary files, so they share no state.
 */
using DataLayerEF.Entities;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace AW3.Tests
{
    public class CategoryFormatterTests
    {
        /// <summary>
        /// The headers are handed back as well, since the formatter may add X-CategoryName beside
        /// the body; an empty ByteArrayContent supplies a real HttpContentHeaders to pass in.
        /// </summary>
        static string Write(object value, string mediaType, out HttpContentHeaders headers)
        {
            headers = new ByteArrayContent(new byte[0]).Headers;
            headers.ContentType = new MediaTypeHeaderValue(mediaType);
            var stream = new MemoryStream();
            // Wait blocks until the write ends, so the stream is complete before it is decoded.
            new CategoryFormatter().WriteToStreamAsync(typeof(Category), value, stream, headers, null).Wait();
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        [Fact]
        public void CsvQuotesEveryFieldAndDoublesInnerQuotes()
        {
            HttpContentHeaders headers;
            var category = new Category { CategoryID = 7, CategoryName = "Say \"cheese\"", Picture = new byte[] { 1 } };
            // Each field is quoted and inner quotes are doubled, so Say "cheese" becomes "Say
            // ""cheese""", and the null Description gives "". A one-byte Picture is set because a
            // category without a picture writes nothing.
            Assert.Equal("\"7\",\"Say \"\"cheese\"\"\",\"\"", Write(category, "text/csv", out headers));
            // The name also goes out in the X-CategoryName header, with its quotes kept as they
            // are.
            Assert.Equal(new[] { "Say \"cheese\"" }, headers.GetValues("X-CategoryName"));
        }

        [Fact]
        public void HtmlEncodesNameAndDescription()
        {
            HttpContentHeaders headers;
            var category = new Category { CategoryID = 8, CategoryName = "Fish & Chips", Description = "Cod <fried>", Picture = new byte[] { 1 } };
            // The ampersand and angle brackets come out HTML-encoded, while the id is written as
            // is.
            Assert.Equal("<div class='itemCategory'>Id: 8 - Name: Fish &amp; Chips - Description: Cod &lt;fried&gt;</div>", Write(category, "text/html", out headers));
        }

        [Fact]
        public void NoCategoryOrNoPictureWritesNothing()
        {
            HttpContentHeaders headers;
            // Both a null value and a category with a null Picture give an empty body; the second
            // also adds no X-CategoryName header.
            Assert.Equal("", Write(null, "text/plain", out headers));
            Assert.Equal("", Write(new Category { CategoryID = 1, CategoryName = "Beverages" }, "text/plain", out headers));
            Assert.False(headers.Contains("X-CategoryName"));
        }

        [Fact]
        public async Task ReadingIsRefused()
        {
            var formatter = new CategoryFormatter();
            // The formatter only writes: CanReadType refuses Category and the read call fails with
            // NotSupportedException.
            Assert.False(formatter.CanReadType(typeof(Category)));
            await Assert.ThrowsAsync<NotSupportedException>(() => formatter.ReadFromStreamAsync(typeof(Category), new MemoryStream(), null, null));
        }
    }

    public class HelpersTests
    {
        [Fact]
        public void FilenameToStreamReadsAnExistingFileOnly()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "abc");
            // A file of three bytes gives length 3; a deleted file or an empty path returns 0, the
            // default for long.
            Assert.Equal(3L, Helpers.FilenameToStream(path, s => s.Length));
            File.Delete(path);
            Assert.Equal(0L, Helpers.FilenameToStream(path, s => s.Length));
            Assert.Equal(0L, Helpers.FilenameToStream("", s => s.Length));
        }

        [Fact]
        public void BlobToStreamReadsTheGivenBytesAndSkipsAnEmptyBlob()
        {
            // Offset 1 and count 2 over the bytes 1,2,3,4 select 2,3; a null or empty blob returns
            // null instead of the callback's result.
            Assert.Equal(new byte[] { 2, 3 }, Helpers.BlobToStream(new byte[] { 1, 2, 3, 4 }, s => ((MemoryStream)s).ToArray(), 1, 2));
            Assert.Null(Helpers.BlobToStream<byte[]>(null, s => new byte[1]));
            Assert.Null(Helpers.BlobToStream(new byte[0], s => new byte[1]));
        }

        [Fact]
        public void SaveOnFileWritesTheWholeStreamWhateverItsPosition()
        {
            string source = Path.GetTempFileName(), target = Path.GetTempFileName();
            File.WriteAllBytes(source, new byte[] { 5, 6, 7 });
            using (var file = File.OpenRead(source))
            {
                // Starting at position 2, all three bytes 5,6,7 still reach the target, and so do
                // both bytes of a memory stream read to its end.
                file.Position = 2;
                file.SaveOnFile(target);
            }
            Assert.Equal(new byte[] { 5, 6, 7 }, File.ReadAllBytes(target));
            var memory = new MemoryStream(new byte[] { 8, 9 });
            memory.Position = 2;
            memory.SaveOnFile(target);
            Assert.Equal(new byte[] { 8, 9 }, File.ReadAllBytes(target));
            File.Delete(source);
            File.Delete(target);
        }

        [Fact]
        public void WriteToStreamWritesUtf8AndNothingForEmptyText()
        {
            var stream = new MemoryStream();
            "".WriteToStream(stream);
            ((string)null).WriteToStream(stream);
            "è".WriteToStream(stream);
            // Empty and null text write nothing, and è becomes the two UTF-8 bytes C3 A8.
            Assert.Equal(new byte[] { 0xC3, 0xA8 }, stream.ToArray());
        }
    }
}
