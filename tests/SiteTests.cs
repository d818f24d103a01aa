/*
 * Runs end-to-end checks against the live site on port 49765 and against the client program. The
 * Site fixture starts the site's script, polls Values until it answers and kills the script on
 * disposal; xUnit shares one Site across all SiteTests. Send adds an optional Accept header and
 * fails on any non-success status, and the category tests ask for Beverages in several media types
 * and compare exact bodies.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace AW3.Tests
{
    /// <summary>
    /// Starts the site with 001_AW3/start.sh, as a user does, and stops it after the tests.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// Four levels up from the test binary's folder, the folder that holds 001_AW3 and
        /// 002_AW3Client.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        public readonly HttpClient Client = new HttpClient { BaseAddress = new Uri("http://localhost:49765/") };
        readonly Process start;

        public Site()
        {
            start = Process.Start(new ProcessStartInfo("bash", Path.Combine(Root, "001_AW3/start.sh")) { UseShellExecute = false });
            // Up to 300 polls, 500 ms apart, give the site about 150 seconds; a refused connection
            // surfaces from Result as an AggregateException and counts as not ready yet.
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    if (Client.GetAsync("Values").Result.IsSuccessStatusCode)
                        return;
                }
                catch (AggregateException) { }
                Thread.Sleep(500);
            }
            // The script is killed here because no fixture object exists to dispose once the
            // constructor throws.
            Dispose();
            throw new TimeoutException("the site did not answer at http://localhost:49765/");
        }

        public void Dispose()
        {
            // Sends SIGTERM to the bash process, then waits for it to exit.
            Process.Start("kill", "-TERM " + start.Id).WaitForExit();
            start.WaitForExit();
        }
    }

    public class SiteTests : IClassFixture<Site>
    {
        const string Beverages = "Name: Beverages - Description: Soft drinks, coffees, teas, beers, and ales";
        readonly HttpClient client;

        public SiteTests(Site site)
        {
            client = site.Client;
        }

        HttpResponseMessage Send(HttpMethod method, string path, string accept = null)
        {
            var request = new HttpRequestMessage(method, path);
            if (accept != null)
                request.Headers.Accept.ParseAdd(accept);
            var response = client.SendAsync(request).Result;
            // The message names the method, path and status, so a failing request can be
            // identified.
            Assert.True(response.IsSuccessStatusCode, method + " " + path + ": " + response.StatusCode);
            return response;
        }

        string Get(string path, string accept = null)
        {
            return Send(HttpMethod.Get, path, accept).Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void CategoryAsCsv()
        {
            // Beverages has id 1; each of the three fields is quoted.
            Assert.Equal("\"1\",\"Beverages\",\"Soft drinks, coffees, teas, beers, and ales\"", Get("Categories/Beverages", "text/csv"));
        }

        [Fact]
        public void CategoryAsPlainText()
        {
            Assert.Equal("Category: 1 - " + Beverages, Get("Categories/Beverages", "text/plain"));
        }

        [Fact]
        public void CategoryAsHtml()
        {
            Assert.Equal("<div class='itemCategory'>Id: 1 - " + Beverages + "</div>", Get("Categories/Beverages", "text/html"));
        }

        [Fact]
        public void CategoryAsJpeg()
        {
            // The body must begin with FF D8 and end with FF D9, the JPEG start and end markers,
            // so the whole picture arrived.
            var response = Send(HttpMethod.Get, "Categories/Beverages", "image/jpeg");
            byte[] picture = response.Content.ReadAsByteArrayAsync().Result;
            Assert.Equal("image/jpeg", response.Content.Headers.ContentType.MediaType);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { picture[0], picture[1] });
            Assert.Equal(new byte[] { 0xFF, 0xD9 }, new[] { picture[picture.Length - 2], picture[picture.Length - 1] });
        }

        [Fact]
        public void UnknownCategoryGivesEmptyBody()
        {
            // An unknown name still gets a success status, just with an empty body.
            Assert.Equal("", Get("Categories/Nothing", "text/csv"));
        }

        [Fact]
        public void AllCategoriesAsJsonAndXml()
        {
            string json = Get("Categories", "application/json");
            string xml = Get("Categories", "application/xml");
            // A text/csv request for the whole list still yields JSON property text rather than
            // quoted CSV lines.
            Assert.Contains("\"CategoryName\":\"Beverages\"", Get("Categories", "text/csv"));
            foreach (string name in new[] { "Beverages", "Condiments", "Confections" })
            {
                Assert.Contains("\"CategoryName\":\"" + name + "\"", json);
                Assert.Contains("<CategoryName>" + name + "</CategoryName>", xml);
            }
        }

        [Fact]
        public void SampleValues()
        {
            // The Values endpoints return fixed samples; the write calls are checked only for a
            // success status.
            Assert.Equal("[\"value1\",\"value2\"]", Get("Values", "application/json"));
            Assert.Equal("\"value\"", Get("Values?id=5", "application/json"));
            Send(HttpMethod.Post, "Values?value=v");
            Send(HttpMethod.Put, "Values?id=5&value=v");
            Send(HttpMethod.Delete, "Values?id=5");
        }

        [Fact]
        public void HomePage()
        {
            Assert.Contains("<h1>AW3</h1>", Get(""));
        }

        [Fact]
        public void ClientPrintsBeverages()
        {
            // Runs the client built for net48 under mono, reading its output.
            var info = new ProcessStartInfo("mono", Path.Combine(Site.Root, "002_AW3Client/src/bin/Debug/net48/AW3Client.exe"))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (Process program = Process.Start(info))
            {
                // Input is closed at once, so any read from it sees end of stream and the program
                // can exit.
                program.StandardInput.Close();
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                // Labels are padded so each value starts in the same column: "Id:" takes six
                // spaces and "Name:" four.
                Assert.Contains("Address: http://localhost:49765/Categories/Beverages", output);
                Assert.Contains("Id:      1", output);
                Assert.Contains("Name:    Beverages", output);
                Assert.Contains("Descr:   Soft drinks, coffees, teas, beers, and ales", output);
            }
        }
    }
}
