/*
 * Converts a Category to and from one CSV line of three fields (ID, name, description) for HTTP
 * content of type text/csv. Reading splits the body into fields with a regular expression, checks
 * them and builds a Category. Writing quotes each field and joins the fields with commas. Both
 * directions run their work on a task they start themselves, and use the UTF-8 helpers in Helpers
 * for stream access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.IO;
using System.Text.RegularExpressions;
using System.Net;

namespace AW3Client
{
    public class CategoryFormatter : MediaTypeFormatter
    {
        public CategoryFormatter()
        {
            this.SupportedMediaTypes.Add(
                new MediaTypeHeaderValue("text/csv"));
        }

        /// <summary>
        /// This accepts every type, but ReadFromStreamAsync throws ArgumentException for any type
        /// other than Category.
        /// </summary>
        public override bool CanReadType(Type type)
        {
            return true;
        }

        public override Task<object> ReadFromStreamAsync(Type type, Stream stream, System.Net.Http.Headers.HttpContentHeaders contentHeaders, IFormatterLogger formatterLogger)
        {
            // The task is created without being started, so the Start call below is required, or
            // the returned task would never finish.
            var task = new Task<object>(() => {
                if (type != typeof(Category)) throw new ArgumentException();
                string text = stream.GetString();
                List<String> fields = new List<string>();
                // Each match is a double-quoted field (in which "" stands for one quote), a
                // single-quoted field, or a run of text up to the next comma or line break.
                Regex regex = new Regex(
                    @"""((?:[^""\r\n]|"""")*)""|'[^'\r\n]*'|[^,\r\n]*");
                var match = regex.Match(text);
                while (match.Success)
                {
                    // The pattern can also match empty text, for example between two commas, so
                    // empty matches are skipped. An unquoted empty field is therefore dropped, and
                    // "1,,x" yields two fields and fails the count check.
                    if (!String.IsNullOrEmpty(match.Value))
                        fields.Add(match.Groups[1].Success ? match.Groups[1].Value.Replace("\"\"", "\"") : match.Value.Trim(new char[] { '"' }));
                    match = match.NextMatch();
                }
                // Exactly three fields are required, in the order ID, name, description.
                if (fields.Count != 3) throw new ArgumentException();
                int id;
                if (!int.TryParse(fields[0], out id))
                    throw new ArgumentException();
                Category category = new Category {
                    CategoryID = id,
                    CategoryName = fields[1],
                    Description = fields[2],
                };
                return category;
            });
            task.Start();
            return task;
        }

        public override bool CanWriteType(Type type)
        {
            return true;
        }
        public override Task WriteToStreamAsync(Type type, object value, Stream stream, System.Net.Http.Headers.HttpContentHeaders contentHeaders, System.Net.TransportContext transportContext)
        {
            var task = new Task(() => {
                Category category = value as Category;
                // A value that is not a Category writes nothing, and the task still completes
                // normally.
                if (category == null) return;
                // CSV 텍스트를 만든다
                string[] fields = {
                    category.CategoryID.ToString(),
                    category.CategoryName,
                    category.Description
                };
                // Quote rewrites the array in place. For example, 1, Tea and 6" cup become
                // "1","Tea","6"" cup".
                Quote(fields);
                string text = String.Join(",", fields);
                text.WriteToStream(stream);
            });
            task.Start();
            return task;
        }

        void Quote(string[] fields)
        {
            for (int i = 0; i < fields.Length; i++)
            {
                // double quotes in text will be turned into two quotes.
                fields[i] = (fields[i] ?? string.Empty).Replace("\"", "\"\"");
                fields[i] = "\"" + fields[i] + "\"";
            }
        }
    } // of class CategoryFormatter
}
