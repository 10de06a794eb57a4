/*
 * Checks how the group control handles members that name a Tab. Untabbed members come before the
 * tab strip, each tab gets one panel ordered by SortIndex, and only tabs the page's access allows
 * get a header. A Tab type that is not a PageTypeBuilder.Tab throws, and panel onclick handlers
 * are removed only in edit mode.
 */
using EPiServer.Core;
using EPiServer.Security;
using PageTypeBuilder;
using PageTypeBuilderUI.CustomProperties;
using System;
using Xunit;

namespace Tests
{
    public class TabTests
    {
        public class First : Tab
        {
            public override string Name => "First";
            public override AccessLevel RequiredAccess => AccessLevel.Read;
            public override int SortIndex => 1;
        }

        public class Second : Tab
        {
            public override string Name => "Second";
            public override AccessLevel RequiredAccess => AccessLevel.Publish;
            public override int SortIndex => 2;
        }

        public class Links
        {
            [PageTypeProperty(SortOrder = 1, Tab = typeof(Second))]
            public string Blog { get; set; }

            [PageTypeProperty(SortOrder = 2, Tab = typeof(First))]
            public string Home { get; set; }

            [PageTypeProperty(SortOrder = 3)]
            public string Title { get; set; }

            [PageTypeProperty(SortOrder = 4, Tab = typeof(Second))]
            public string Feed { get; set; }
        }

        public class LinksPage
        {
            [PageTypePropertyGroup]
            public Links Links { get; set; }
        }

        public class NotATab
        {
            [PageTypeProperty(Tab = typeof(string))]
            public string Home { get; set; }
        }

        public class NotATabPage
        {
            [PageTypePropertyGroup]
            public NotATab Links { get; set; }
        }

        public class EditControl : PropertyGroupPropertyControl
        {
            /// <summary>
            /// Exposes the protected OnPreRender so the test can run it without a page.
            /// </summary>
            public void RunPreRender() => OnPreRender(EventArgs.Empty);
        }

        private static EditControl CreateEditControl()
        {
            var page = Pages.Create(typeof(LinksPage), new PropertyString { Name = "Links-Blog" }, new PropertyString { Name = "Links-Home" }, new PropertyString { Name = "Links-Title" }, new PropertyString { Name = "Links-Feed" });
            // Read is granted but Publish is not, so First's requirement is met and Second's is
            // not.
            page.Access = AccessLevel.Edit | AccessLevel.Read;
            return Pages.Edit<EditControl>(page, "Links_Container");
        }

        [Fact]
        public void PutsTabbedMembersInOnePanelPerTabInSortIndexOrder()
        {
            var html = Pages.Render(CreateEditControl()).Replace("\n", " ");

            // Title has no tab and comes first. First gets the selected header and panel 1, which
            // holds Home. Panel 2 holds Second's members in SortOrder, Blog (1) before Feed (4).
            Assert.Matches("Links_Title_Value.*<span id=\"Links_Tab_1\" class=\"selected\">First</span>.*id=\"Links_TabViewPanel_1\">\\s*<table cellspacing=\"0\" style=\"border-collapse:collapse;display:block;\">.*Links_Home_Value.*id=\"Links_TabViewPanel_2\".*Links_Blog_Value.*Links_Feed_Value", html);
            // Second's panel exists, but no header is expected for it, since the page lacks
            // Publish.
            Assert.DoesNotContain("Links_Tab_2", html);
            Assert.DoesNotContain("Links_Tab_3", html);
        }

        [Fact]
        public void ThrowsForATabTypeThatIsNotATab()
        {
            var page = Pages.Create(typeof(NotATabPage), new PropertyString { Name = "Links-Home" });

            // NotATab names string as its tab, so building the group throws exactly
            // System.Exception.
            var exception = Assert.Throws<Exception>(() => Pages.Edit<PropertyGroupPropertyControl>(page, "Links_Container"));

            Assert.Equal("The Tab PageTypePropertyAttribute property must be set to a class that inherits PageTypeBuilder.Tab", exception.Message);
        }

        [Fact]
        public void RemovesOnclickFromTheTabPanelsOnlyInEditMode()
        {
            // A fresh control for each render type, so the first pass cannot affect the second.
            foreach (var renderType in new[] { RenderType.Edit, RenderType.Default })
            {
                var control = CreateEditControl();
                var panel = (System.Web.UI.WebControls.Panel)control.FindControl("Links_TabViewPanel_2");
                // A known onclick is set so the test can see whether pre-render removes it.
                panel.Attributes["onclick"] = "show()";
                control.RenderType = renderType;

                control.RunPreRender();

                // The handler is expected to survive only when the render type is Default.
                Assert.Equal(renderType == RenderType.Default, panel.Attributes["onclick"] != null);
            }
        }
    }
}
