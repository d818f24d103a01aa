/*
 * MVC controller whose Index action renders its default view.
 */
using System.Web.Mvc;

namespace AW3.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
