using DataLayerEF;
using DataLayerEF.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace AW3.Controllers
{
    /*

    Livelli di maturità controller web-api

    Level 0 - the swamp of POX (Plain Old XML) - http-method indifference!
    Level 1 - Resources 
    Level 2 - HTTP verbs !! GET, PUT, POST, DELETE
    Level 3 - Hypermedia(Hypertext) as the engine of application state(HATEOAS)

    link:
    https://dzone.com/articles/demystifying-richardsonheros-maturity
    
    */
    public class ValuesController : ApiController
    {
        /// <summary>
        /// Returns fixed sample values. The write actions below accept input and store nothing.
        /// </summary>
        public IEnumerable<string> Get()
        {
            return new string[] { "value1", "value2" };
        }

        public string Get(int id)
        {
            return "value";
        }

        public void Post(string value)
        {
        }

        public void Put(int id, string value)
        {
        }

        public void Delete(int id)
        {
        }
    }

    /// <summary>
    /// Web Api Controller
    /// </summary>
    public class CategoriesController : ApiController
    {
        /// <summary>
        /// One context per controller instance, released in Dispose.
        /// </summary>
        private NorthwindContext ctx = new NorthwindContext();

        protected override void Dispose(bool disposing)
        {
            if (ctx != null)
                ctx.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Torna una categoria dal nome
        /// </summary>
        /// <param name="request"></param>
        /// <param name="name"></param>
        /// <returns>L'entità trovata, null se non trovata</returns>
        public Category GetItem(HttpRequestMessage request, string name)
        {
            // Exact match on CategoryName. Returns null when nothing matches, and the formatter
            // then writes an empty body.
            return (from item in ctx.Categories where item.CategoryName == name select item).FirstOrDefault();
        }

        /// <summary>
        /// Torna le categorie
        /// </summary>
        /// <returns>IQueryable delle entità</returns>
        public IQueryable<Category> GetItems()
        {
            // The query does not run here. It runs when the result is enumerated during
            // serialization, which needs ctx still open.
            return ctx.Categories;
        }
    }
}
