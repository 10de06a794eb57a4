/*
 * Plain stand-in of the EPiServer CMS host (not the real product): the edit-mode controls that
 * src/ builds on and places, as ordinary System.Web controls.
 */
using EPiServer.Core;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EPiServer.Web.PropertyControls
{
    public class PropertyDataControl : Control, IPropertyControl, INamingContainer
    {
        public PageData CurrentPage { get; set; }
        public PropertyData PropertyData { get; set; }
        public PropertyDataCollection Properties { get; set; }
        public RenderType RenderType { get; set; }
        public virtual TableRowLayout RowLayout => TableRowLayout.Default;
        public string Name => PropertyData.Name;

        public void SetupControl()
        {
            if (RenderType == RenderType.Edit)
            {
                CreateEditControls();
            }
        }

        public virtual void CreateEditControls()
        {
        }

        public virtual void ApplyEditChanges()
        {
        }

        public void ApplyChanges()
        {
            if (RenderType == RenderType.Edit)
            {
                ApplyEditChanges();
            }
        }
    }

    public class PropertyStringControl : PropertyDataControl
    {
        private TextBox _editControl;

        public override void CreateEditControls()
        {
            _editControl = new TextBox { ID = "Value", Text = PropertyData.Value as string, TextMode = RowLayout == TableRowLayout.Wide ? TextBoxMode.MultiLine : TextBoxMode.SingleLine };
            Controls.Add(_editControl);
        }

        public override void ApplyEditChanges()
        {
            PropertyData.Value = _editControl.Text;
        }
    }

    public class PropertyLongStringControl : PropertyStringControl
    {
        public override TableRowLayout RowLayout => TableRowLayout.Wide;
    }
}

namespace EPiServer.Web.PageExtensions
{
    public static class ThemeUtility
    {
        /// <summary>
        /// This stub ignores the page and always uses the Default theme's image folder, whereas
        /// EPiServer takes the folder from the page's theme.
        /// </summary>
        public static string GetImageThemeUrl(Page page, string imagePath)
        {
            return "/App_Themes/Default/Images/" + imagePath;
        }
    }
}

namespace EPiServer.UI.WebControls
{
    /// <summary>Renders its tabs in a row; the client script that switches panels is the host's.</summary>
    public class TabStrip : Panel
    {
        public bool GeneratesPostBack { get; set; }
        public string TargetID { get; set; }

        public void SetSelectedTab(int index)
        {
            ((Tab)Controls[index]).CssClass = "selected";
        }
    }

    public class Tab : Label
    {
        public bool Sticky { get; set; }
    }
}

namespace EPiServer.DataAbstraction
{
    using System.Collections.Generic;

    public class PageDefinition
    {
        public string Name { get; set; }
        public bool Required { get; set; }
        public bool LanguageSpecific { get; set; }
    }

    /// <summary>Page types live in memory, as the CMS database would hold them.</summary>
    public class PageType
    {
        private static readonly Dictionary<int, PageType> Saved = new Dictionary<int, PageType>();

        public int ID { get; set; }
        public List<PageDefinition> Definitions { get; } = new List<PageDefinition>();

        public static PageType Load(int id)
        {
            return Saved[id];
        }

        public void Save()
        {
            Saved[ID] = this;
        }
    }
}
