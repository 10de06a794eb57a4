/*
 * The <pageTypeBuilderUI> section of the site's web.config. It names the control that renders a
 * property group, by default the project's own, and the one virtual path that ResourcePathProvider
 * serves; no path means no provider.
 */
using System.Configuration;

namespace PageTypeBuilderUI.Configuration
{
    public class PageTypeBuilderUIConfiguration : ConfigurationSection
    {
        public static PageTypeBuilderUIConfiguration GetConfiguration()
        {
            return ConfigurationManager.GetSection("pageTypeBuilderUI") as PageTypeBuilderUIConfiguration ?? new PageTypeBuilderUIConfiguration();
        }

        [ConfigurationProperty("customRenderingControlType", DefaultValue = "PageTypeBuilderUI.CustomProperties.PropertyGroupPropertyControl, PageTypeBuilderUI")]
        public string CustomRenderingControlType
        {
            get { return (string)this["customRenderingControlType"]; }
        }

        [ConfigurationProperty("resourceVirtualPath")]
        public string ResourceVirtualPath
        {
            get { return (string)this["resourceVirtualPath"]; }
        }

        [ConfigurationProperty("resourceName")]
        public string ResourceName
        {
            get { return (string)this["resourceName"]; }
        }

        [ConfigurationProperty("physicalResource", DefaultValue = false)]
        public bool PhysicalResource
        {
            get { return (bool)this["physicalResource"]; }
        }
    }
}
