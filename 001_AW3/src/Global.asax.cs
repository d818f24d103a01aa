using AW3.Controllers;
using System;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Optimization;
using System.Web.Routing;

namespace AW3
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            
            // Lets Web API negotiate the media types that CategoryFormatter lists.
            GlobalConfiguration.Configuration.Formatters.Add( new CategoryFormatter() );

            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // Registered before the MVC route and kept to the API controllers, so the other paths
            // reach MVC. For example, categories/Beverages goes to GetItem with name "Beverages".
            routes.MapHttpRoute("DefaultApi", "{controller}/{name}", new { name = RouteParameter.Optional }, new { controller = "Categories|Values" });
            
            routes.MapRoute(
                "Default", // Route name
                "{controller}/{action}/{id}", // URL with parameters
                new { controller = "Home", action = "Index", id = UrlParameter.Optional } // Parameter defaults
            );
        }

        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
            BundleTable.Bundles.RegisterTemplateBundles();
        }
        
    }
}
