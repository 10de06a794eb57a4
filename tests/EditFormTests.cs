/*
 * Checks the edit form the group control builds for a page. Members with a PageTypeProperty get
 * one row each, in SortOrder, with a required mark, a language image and a wide row for long text
 * where the definitions call for them. A name or page that does not match a group gives no
 * controls at all.
 */
using EPiServer.Core;
using EPiServer.DataAbstraction;
using PageTypeBuilder;
using PageTypeBuilderUI.CustomProperties;
using System.Linq;
using Xunit;

namespace Tests
{
    public class EditFormTests
    {
        public class Address
        {
            [PageTypeProperty(SortOrder = 3)]
            public string Notes { get; set; }

            [PageTypeProperty(SortOrder = 1)]
            public string Street { get; set; }

            [PageTypeProperty(SortOrder = 2)]
            public string Phone { get; set; }

            /// <summary>
            /// Has no PageTypeProperty, so it gets no row, and the test checks that it is absent.
            /// </summary>
            public string Unused { get; set; }
        }

        public class AddressPage
        {
            [PageTypePropertyGroup(EditCaptionPrefix = "Address - ", StartSortOrderFrom = 10)]
            public Address Address { get; set; }
        }

        private static PageData CreatePage()
        {
            // Pages.Create registers a page type whose definitions are all language specific; the
            // next lines change two of them.
            var page = Pages.Create(typeof(AddressPage),
                new PropertyLongString { Name = "Address-Notes", DisplayName = "Address - Notes", Value = "Back door" },
                new PropertyString { Name = "Address-Street", DisplayName = "Address - Street", Value = "Main St" },
                new PropertyString { Name = "Address-Phone", DisplayName = "Address - Phone: Home", Value = "555" });
            var definitions = PageType.Load(page.PageTypeID).Definitions;
            // Street becomes required, so its label should carry the asterisk.
            definitions.First(current => current.Name == "Address-Street").Required = true;
            // Phone becomes the only definition that is not language specific, and the test
            // expects the single image beside it.
            definitions.First(current => current.Name == "Address-Phone").LanguageSpecific = false;
            return page;
        }

        [Fact]
        public void BuildsOneRowPerMemberInSortOrder()
        {
            var html = Pages.Render(Pages.Edit<PropertyGroupPropertyControl>(CreatePage(), "Address_Container"));

            // Newlines are replaced so "." can span rows. The expected order is Street (SortOrder
            // 1), then the "Home" label taken from "Phone: Home", then Notes, whose value sits in
            // its own two-column row.
            Assert.Matches("<span>Street<span style=\"margin-left:3px\">\\*</span></span>.*value=\"Main St\".*<span>Home</span><img .*LanguageProperty.gif.*value=\"555\".*<span>Notes</span></th>\\s*</tr><tr>\\s*<td [^>]*colspan=\"2\".*Back door", html.Replace("\n", " "));
            Assert.DoesNotContain("Unused", html);
            // Splitting on "<img" and subtracting one counts the images; exactly one is expected.
            Assert.Equal(1, html.Split(new[] { "<img" }, System.StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void BuildsNothingWithoutAMatchingGroup()
        {
            var page = CreatePage();

            // The name lacks the "_Container" suffix.
            Assert.Empty(Pages.Edit<PropertyGroupPropertyControl>(page, "Address").Controls);
            // Street is not a group property.
            Assert.Empty(Pages.Edit<PropertyGroupPropertyControl>(page, "Street_Container").Controls);
            // This page has no registered page type.
            Assert.Empty(Pages.Edit<PropertyGroupPropertyControl>(new PageData(), "Address_Container").Controls);
        }
    }
}
