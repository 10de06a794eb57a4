/*
 * Runs at application start and registers ResourcePathProvider for the virtual path that the
 * configuration names.
 */
using PageTypeBuilderUI.Configuration;
using System.Web;
using System.Web.Hosting;

[assembly: PreApplicationStartMethod(typeof(PageTypeBuilderUI.Initializer), "Start")]

namespace PageTypeBuilderUI
{
    public static class Initializer
    {
        public static void Start()
        {
            var configuration = PageTypeBuilderUIConfiguration.GetConfiguration();

            if (!string.IsNullOrEmpty(configuration.ResourceVirtualPath))
            {
                HostingEnvironment.RegisterVirtualPathProvider(new ResourcePathProvider(configuration.ResourceVirtualPath, configuration.ResourceName, configuration.PhysicalResource));
            }
        }
    }
}
