/*
 * Checks the client's Category formatter, which writes a category as one line of three quoted CSV
 * fields and parses such a line back. Read feeds a UTF-8 line to ReadFromStreamAsync and blocks on
 * Result, so any failure arrives wrapped in an AggregateException.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace AW3Client.Tests
{
    public class ClientFormatterTests
    {
        static Category Read(string line, Type type = null)
        {
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(line));
            return (Category)new CategoryFormatter().ReadFromStreamAsync(type ?? typeof(Category), stream, null, null).Result;
        }

        [Fact]
        public void CategoryIsWrittenAsOneQuotedLineAndReadBack()
        {
            var stream = new MemoryStream();
            var category = new Category { CategoryID = 2, CategoryName = "Condiments", Description = "Sauces, \"spreads\"" };
            new CategoryFormatter().WriteToStreamAsync(typeof(Category), category, stream, null, null).Wait();
            string line = Encoding.UTF8.GetString(stream.ToArray());
            // The comma in Description stays inside its quoted field and its quotes are doubled,
            // so the line parses back to the same three values.
            Assert.Equal("\"2\",\"Condiments\",\"Sauces, \"\"spreads\"\"\"", line);
            Category read = Read(line);
            Assert.Equal(2, read.CategoryID);
            Assert.Equal("Condiments", read.CategoryName);
            Assert.Equal("Sauces, \"spreads\"", read.Description);
        }

        [Fact]
        public void LineWithoutThreeFieldsOrNumericIdIsRefused()
        {
            // A line with only two fields, or with an id that is not a number, is refused with
            // ArgumentException.
            foreach (string line in new[] { "\"1\",\"Beverages\"", "\"one\",\"Beverages\",\"Drinks\"" })
            {
                var error = Assert.Throws<AggregateException>(() => Read(line));
                Assert.IsType<ArgumentException>(error.InnerException);
            }
        }

        [Fact]
        public void TypeOtherThanCategoryIsRefused()
        {
            // Asking for any type but Category is refused as well, even for a valid line.
            var error = Assert.Throws<AggregateException>(() => Read("\"1\",\"Beverages\",\"Drinks\"", typeof(string)));
            Assert.IsType<ArgumentException>(error.InnerException);
        }
    }
}
