/*
 * A console client that fetches one category over HTTP as text/csv, decodes it with
 * CategoryFormatter, and prints its fields. Every call blocks until it completes, and the program
 * waits for a key press before exiting.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;

namespace AW3Client
{
    class Program
    {
        static void Main(string[] args)
        {
            new Program().Start();
            Console.WriteLine("");
            Console.WriteLine("=== End ===");
            Console.ReadKey();
        }

        void Start()
        {
            Uri address = new Uri("http://localhost:49765/Categories/Beverages");
            Category category = Get(address, "text/csv");
            Console.WriteLine("Address: {0}", address);
            Console.WriteLine("Id:      {0}", category.CategoryID);
            Console.WriteLine("Name:    {0}", category.CategoryName);
            Console.WriteLine("Descr:   {0}", category.Description);
        }

        // The method is GET.
        Category Get(Uri address, string mimeType)
        {
            using (HttpClient client = new HttpClient())
            using (var request = new HttpRequestMessage(
                HttpMethod.Get, address))
            {
                // The Accept header asks the server to answer in the requested media type, here
                // text/csv.
                request.Headers.Accept.Add(
                    new MediaTypeWithQualityHeaderValue(mimeType));
                using (var task = client.SendAsync(request))
                {
                    // This blocks until the response arrives. Result below does the same for
                    // reading the body.
                    task.Wait();
                    using (var response = task.Result)
                    {
                        // Only CategoryFormatter is offered as a formatter, so the body is parsed
                        // as CSV. The response is disposed only after parsing finishes.
                        return response.Content
                            .ReadAsAsync<Category>(
                            new MediaTypeFormatter[] {
                            new CategoryFormatter() }).Result;
                    }
                }
            }
        }
    }
}
