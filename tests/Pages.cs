using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Web.PropertyControls;
using PageTypeBuilder.Discovery;
using PageTypeBuilderUI.CustomProperties;
using System;
using System.IO;
using System.Linq;
using System.Web.UI;
using Xunit;

// Page types and their classes are recorded in process-wide registries, as the CMS keeps them.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Sets up a page of a page type class and the group control, as edit mode does.</summary>
    internal static class Pages
    {
        private static int _lastId = 100;

        public static PageData Create(Type pageTypeType, params PropertyData[] properties)
        {
            var pageType = new PageType { ID = ++_lastId };
            pageType.Definitions.AddRange(properties.Select(current => new PageDefinition { Name = current.Name, LanguageSpecific = true }));
            pageType.Save();
            PageTypeResolver.Instance.AddPageType(pageType.ID, pageTypeType);
            var page = new PageData { PageTypeID = pageType.ID };
            properties.ToList().ForEach(page.Property.Add);
            return page;
        }

        public static T Edit<T>(PageData page, string name) where T : PropertyDataControl, new()
        {
            var control = new T { CurrentPage = page, PropertyData = new PropertyGroupProperty { Name = name }, Properties = page.Property, RenderType = RenderType.Edit };
            control.SetupControl();
            return control;
        }

        public static string Render(Control control)
        {
            var writer = new StringWriter();
            control.RenderControl(new HtmlTextWriter(writer));
            return writer.ToString();
        }
    }
}
