// Stand-in for System.Web.Optimization, which no registry here serves: only the members that
// Global.asax.cs calls. The site has no Content or Scripts folder, so the template's bundles
// would have nothing to bundle and nothing is registered.
namespace System.Web.Optimization
{
    public static class BundleTable
    {
        private static readonly BundleCollection bundles = new BundleCollection();

        public static BundleCollection Bundles
        {
            get { return bundles; }
        }
    }

    public class BundleCollection
    {
        public void RegisterTemplateBundles()
        {
        }
    }
}
