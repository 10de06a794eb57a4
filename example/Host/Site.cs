/*
 * The example site's content, as EPiServer's database would hold it after PageTypeBuilder has
 * synchronised the page type class: one page type with a property group, its page definitions
 * and one page. The edit page plays EPiServer edit mode for the group's container property.
 */
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Security;
using EPiServer.Web.PropertyControls;
using PageTypeBuilder;
using PageTypeBuilder.Discovery;
using PageTypeBuilderUI.CustomProperties;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Example
{
    /// <summary>
    /// Members can name this tab in their Tab setting. Showing it needs Edit access, and its
    /// SortIndex of 10 orders it among other tabs.
    /// </summary>
    public class SocialTab : Tab
    {
        public override string Name => "Social";
        public override AccessLevel RequiredAccess => AccessLevel.Edit;
        public override int SortIndex => 10;
    }

    public class Contact
    {
        [PageTypeProperty(EditCaption = "Name", SortOrder = 1)]
        public string Name { get; set; }

        [PageTypeProperty(EditCaption = "Phone: Mobile", SortOrder = 2)]
        public string Phone { get; set; }

        /// <summary>
        /// This is the only member that is placed on a tab; the others stay outside the tab strip.
        /// </summary>
        [PageTypeProperty(EditCaption = "Twitter", SortOrder = 3, Tab = typeof(SocialTab))]
        public string Twitter { get; set; }

        [PageTypeProperty(EditCaption = "Notes", SortOrder = 4)]
        public string Notes { get; set; }
    }

    public class ContactPage
    {
        /// <summary>
        /// The page properties in CreatePage follow this group's naming: the group name, a hyphen
        /// and the member name, plus "Contact_Container" for the group itself.
        /// </summary>
        [PageTypePropertyGroup(EditCaptionPrefix = "Contact - ", StartSortOrderFrom = 100)]
        public Contact Contact { get; set; }
    }

    public class EditPage : Page
    {
        /// <summary>
        /// Static, so one page is shared by every request in the domain. Saved edits last between
        /// requests but not past a restart.
        /// </summary>
        private static readonly PageData Contact = CreatePage();
        private PropertyDataControl _group;

        private static PageData CreatePage()
        {
            var pageType = new PageType { ID = 1 };
            // Only Name is required; Phone is the one definition that is not language specific.
            pageType.Definitions.Add(new PageDefinition { Name = "Contact-Name", Required = true, LanguageSpecific = true });
            pageType.Definitions.Add(new PageDefinition { Name = "Contact-Phone" });
            pageType.Definitions.Add(new PageDefinition { Name = "Contact-Twitter", LanguageSpecific = true });
            pageType.Definitions.Add(new PageDefinition { Name = "Contact-Notes", LanguageSpecific = true });
            pageType.Definitions.Add(new PageDefinition { Name = "Contact_Container", LanguageSpecific = true });
            // Saving makes the page type loadable by its id.
            pageType.Save();
            // Maps page type 1 to ContactPage, so the group control can find the class that
            // declares the group.
            PageTypeResolver.Instance.AddPageType(pageType.ID, typeof(ContactPage));

            var page = new PageData { PageTypeID = pageType.ID };
            page.Property.Add(new PropertyString { Name = "Contact-Name", DisplayName = "Contact - Name", Value = "Ada Lovelace" });
            page.Property.Add(new PropertyString { Name = "Contact-Phone", DisplayName = "Contact - Phone: Mobile", Value = "555 0100" });
            page.Property.Add(new PropertyString { Name = "Contact-Twitter", DisplayName = "Contact - Twitter", Value = "@ada" });
            // A long string, so Notes is edited as multi-line text in a wide row.
            page.Property.Add(new PropertyLongString { Name = "Contact-Notes", DisplayName = "Contact - Notes", Value = "Wrote the first program." });
            // The container property, whose control renders the whole group.
            page.Property.Add(new PropertyGroupProperty { Name = "Contact_Container" });
            return page;
        }

        /// <summary>
        /// The group control is rebuilt on every request. Fields added during Load still receive
        /// their posted values before LoadComplete, which is why saving happens there.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            var property = Contact.Property["Contact_Container"];
            _group = (PropertyDataControl)property.CreatePropertyControl();
            // Posted field names are prefixed by this ID, so it must match on every request for
            // postbacks to reach the right fields.
            _group.ID = property.Name;
            _group.CurrentPage = Contact;
            _group.PropertyData = property;
            _group.Properties = Contact.Property;
            // With Edit, SetupControl builds input fields rather than nothing.
            _group.RenderType = RenderType.Edit;

            var form = new HtmlForm();
            // The stylesheet is requested from the virtual path that the resource provider serves
            // when configuration names it.
            Controls.Add(new LiteralControl("<html><head><title>Edit</title><link rel=\"stylesheet\" href=\"/PageTypeBuilderUI/PropertyGroup.css\" /></head><body>"));
            Controls.Add(form);
            form.Controls.Add(_group);
            _group.SetupControl();
            form.Controls.Add(new LiteralControl("<input type=\"submit\" value=\"Save\" />"));
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            // A first GET shows the stored values; a postback first copies the posted fields into
            // the page properties.
            if (IsPostBack)
            {
                _group.ApplyEditChanges();
            }

            // Only names containing "-" are listed, which are the group's members;
            // "Contact_Container" is skipped. Values are HTML-encoded.
            var saved = Contact.Property.Where(current => current.Name.Contains("-")).Select(current => "<li>" + current.Name + ": " + HttpUtility.HtmlEncode(current.Value) + "</li>");
            Controls.Add(new LiteralControl("<h2>Saved</h2><ul>" + string.Concat(saved) + "</ul></body></html>"));
        }
    }
}
