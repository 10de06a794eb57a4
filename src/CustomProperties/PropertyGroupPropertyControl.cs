/*
 * Builds and saves the editing UI for one property group on a page. CreateEditControls acts only
 * when Name is "<group>_Container" and <group> names a group property on the page's class. It then
 * adds one labelled row per group member: untabbed members go into a general table, and tabbed
 * members go into one panel per tab behind a TabStrip. Every created child control is kept in
 * _propertyControls so ApplyEditChanges can save them later; when CreateEditControls returns
 * early, the list stays null and saving does nothing. OnPreRender strips onclick attributes from
 * the tab panels.
 */
using EPiServer.Core;
using EPiServer.Web.PageExtensions;
using EPiServer.Web.PropertyControls;
using PageTypeBuilder;
using PageTypeBuilder.Abstractions;
using PageTypeBuilder.Discovery;
using PageTypeBuilderUI.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PageTypeBuilderUI.CustomProperties
{
    public class PropertyGroupPropertyControl : PropertyDataControl
    {
        /// <summary>
        /// Holds one panel per tab in tab order, filled by CreateEditControls and read by
        /// OnPreRender.
        /// </summary>
        private readonly List<Panel> _tabPanels = new List<Panel>();

        /// <summary>
        /// Stays null until a matching group is found; ApplyEditChanges treats null as nothing to
        /// save.
        /// </summary>
        private List<IPropertyControl> _propertyControls;
        private Panel _container;
        private PlaceHolder _formPlaceHolder;

        public override void CreateEditControls()
        {
            // A null result means no class is known for this page type, so there is nothing to
            // render.
            var pageTypeType = PageTypeResolver.Instance.GetPageTypeType(CurrentPage.PageTypeID);

            if (pageTypeType == null)
            {
                return;
            }

            if (!Name.EndsWith("_Container"))
            {
                return;
            }

            // For example, Name "Address_Container" gives propertyName "Address".
            string propertyName = Name.Substring(0, Name.Length - "_Container".Length);

            // The match is exact and case-sensitive against the group property names on the page
            // class.
            var propertyGroup = pageTypeType.GetPageTypePropertyGroupProperties().Where(current => string.Equals(current.Name, propertyName)).FirstOrDefault();

            if (propertyGroup == null)
            {
                return;
            }

            _propertyControls = new List<IPropertyControl>();
            var pageType = new WrappedPageType(EPiServer.DataAbstraction.PageType.Load(CurrentPage.PageTypeID));
            // Definitions are named "Group-Member" and sorted by SortOrder after the group's
            // StartSortOrderFrom offset has been applied.
            var pageTypePropertyDefinitions = pageType.GetPropertyGroupPropertyDefinitions(propertyGroup).OrderBy(current => current.PageTypePropertyAttribute.SortOrder).ToList();

            CreatePlaceHolderControls();

            // This table holds every row when there are no tabs, and otherwise only the untabbed
            // rows. Because it is added first, it sits above the tab strip.
            var generalElement = new Table { CellSpacing = 0, CssClass = "epi-formLayout" };
            generalElement.Style["display"] = "block";
            _formPlaceHolder.Controls.Add(generalElement);

            // Each definition name loses its "Group-" prefix to find the member property, for
            // example "Address-Street" becomes "Street". Null tabs are dropped and the rest are
            // sorted by SortIndex. Distinct then keeps the first instance of each Tab type while
            // preserving that order, because GetTab creates a new instance on every call.
            var tabs = (from current in pageTypePropertyDefinitions select GetTab(propertyGroup.PropertyType.GetProperty(current.Name.Substring(current.Name.IndexOf("-") + 1)).GetPropertyAttribute<PageTypePropertyAttribute>())
                        into current where current != null orderby current.SortIndex select current).Distinct(new TabComparer()).ToList();

            EPiServer.UI.WebControls.TabStrip tabStrip;
            Panel tabsViewPanel;
            // When tabs is empty, both out values are null, so they are only used in the else
            // branch.
            CreateTabs(propertyGroup, out tabStrip, out tabsViewPanel, tabs);

            if (tabs.Count == 0)
            {
                foreach (var pageTypePropertyDefinition in pageTypePropertyDefinitions)
                {
                    AddEditingRow(pageType, generalElement, pageTypePropertyDefinition);
                }
            }
            else
            {
                // These are members whose attribute names no tab; each is looked up again by name
                // so its row uses the full definition.
                var untabbedProperties = pageTypePropertyDefinitions.Where(current => string.IsNullOrEmpty(GetTabName(propertyGroup.PropertyType.GetProperty(current.Name.Substring(current.Name.IndexOf("-") + 1)).GetPropertyAttribute<PageTypePropertyAttribute>()))).Select(current => current.Name).ToList();

                foreach (var key in untabbedProperties)
                {
                    AddEditingRow(pageType, generalElement, pageTypePropertyDefinitions.Where(current => current.Name.Equals(key)).First());
                }

                _formPlaceHolder.Controls.Add(tabsViewPanel);
                // The strip is inserted at the panel's index, which pushes the panel after it. The
                // resulting order is general table, strip, panel.
                _formPlaceHolder.Controls.AddAt(_formPlaceHolder.Controls.Count - 1, tabStrip);

                // Numbering starts at 1, like the tab IDs in CreateTabs, and both loops walk the
                // same tabs list, so panel n belongs to tab n.
                var index = 1;

                foreach (var tab in tabs)
                {
                    var tabName = tab.Name;
                    // For example, group "Address" gives the ID "Address_TabViewPanel_1" for the
                    // first tab.
                    var panel = new Panel { ID = propertyGroup.Name.Replace("-", "_") + "_TabViewPanel_" + index };
                    tabsViewPanel.Controls.Add(panel);
                    _tabPanels.Add(panel);

                    var table = new Table { CellSpacing = 0 };
                    table.Style["display"] = "block";
                    panel.Controls.Add(table);

                    // Members are assigned to the current tab by comparing tab names.
                    var propertyNames = pageTypePropertyDefinitions.Where(current => string.Equals(GetTabName(propertyGroup.PropertyType.GetProperty(current.Name.Substring(current.Name.IndexOf("-") + 1)).GetPropertyAttribute<PageTypePropertyAttribute>()), tabName)).Select(current => current.Name).ToList();

                    foreach (var key in propertyNames)
                    {
                        AddEditingRow(pageType, table, pageTypePropertyDefinitions.Where(current => current.Name.Equals(key)).First());
                    }

                    index++;
                }

                tabStrip.SetSelectedTab(0);
            }
        }

        private void CreatePlaceHolderControls()
        {
            // The outer panel takes its ID from the property name, e.g. "Address_Container".
            _container = new Panel { ID = PropertyData.Name + "_Container" };
            Controls.Add(_container);

            _formPlaceHolder = new PlaceHolder();
            _container.Controls.Add(_formPlaceHolder);
        }

        /// <summary>
        /// Adds a label row with a required marker and a language icon, then creates the member's
        /// own edit control. Wide controls get a separate row whose cell spans both columns. Each
        /// control is placed in the tree before SetupControl runs and is recorded in
        /// _propertyControls for saving.
        /// </summary>
        private void AddEditingRow(IPageType pageType, Table container, PageTypePropertyDefinition pageTypePropertyDefinition)
        {
            var tableRow = new TableRow();
            container.Rows.Add(tableRow);

            var tableHeaderCell = new TableHeaderCell { CssClass = "EP-tableCaptionCell" };
            // First throws when no page definition carries this name, so every group member must
            // exist as a definition on the page type.
            var pageDefinition = pageType.Definitions.Where(current => string.Equals(current.Name, pageTypePropertyDefinition.Name)).First();
            var propertyName = pageTypePropertyDefinition.Name;
            // The display name is trimmed by GetLabelText, so a group prefix is not repeated in
            // every label.
            var label = new System.Web.UI.HtmlControls.HtmlGenericControl("span") { InnerHtml = GetLabelText(CurrentPage.Property[propertyName].TranslateDisplayName()) };

            if (pageDefinition.Required)
            {
                label.InnerHtml += "<span style=\"margin-left:3px\">*</span>";
            }

            tableHeaderCell.Controls.Add(label);

            // The icon marks properties that are shared across languages.
            if (!pageDefinition.LanguageSpecific)
            {
                tableHeaderCell.Controls.Add(GenerateCommonImage());
            }

            tableRow.Cells.Add(tableHeaderCell);

            var propertyControl = EPiServer.Core.PropertyControlClassFactory.Instance.CreatePropertyControl(CurrentPage.Property[propertyName]);

            var tableDataCell = new TableCell();
            tableDataCell.Style["padding-bottom"] = "0.3em";

            // A wide control leaves the label alone on the first row; the data cell moves to a new
            // row and spans both columns.
            if (propertyControl.RowLayout == TableRowLayout.Wide)
            {
                tableRow = new TableRow();
                container.Rows.Add(tableRow);
                tableDataCell.ColumnSpan = 2;
            }

            tableRow.Cells.Add(tableDataCell);

            // For example, member "Address-Street" gets the cell ID
            // "Address-Street_ContainerCell".
            tableDataCell.ID = propertyName + "_ContainerCell";

            // Temporarily add the property control to the control tree so that the generation of the ClientID property doesn't fail
            // when accessing the ClientID property of any stacked controls (like when EPiServer.PropertyLongString is delegating to ckeditor)
            Control convertedPropertyControl = propertyControl as Control;
            // For example, "Address-Street" becomes the control ID "Address_Street".
            convertedPropertyControl.ID = propertyName.Replace("-", "_");

            // PropertyData, Properties and RenderType are all set before SetupControl, which
            // builds the control from them.
            propertyControl.PropertyData = CurrentPage.Property[propertyName];
            propertyControl.Properties = CurrentPage.Property;
            tableDataCell.Controls.Add(convertedPropertyControl);
            propertyControl.RenderType = RenderType.Edit;
            propertyControl.SetupControl();
            _propertyControls.Add(propertyControl);
        }

        /// <summary>
        /// Saves each child control in creation order. For string controls, an exception from
        /// ApplyEditChanges is swallowed and ApplyChanges is tried instead. Any other exception is
        /// rethrown and stops the remaining controls from saving.
        /// </summary>
        public override void ApplyEditChanges()
        {
            if (_propertyControls == null)
            {
                return;
            }

            foreach (var propertyControl in _propertyControls)
            {
                bool applyFixStackedCKEditorBug = false;

                try
                {
                    if (propertyControl is PropertyStringControl)
                    {
                        applyFixStackedCKEditorBug = true;
                        (propertyControl as PropertyStringControl).ApplyEditChanges();
                    }
                    else
                    {
                        propertyControl.ApplyChanges();
                    }
                }
                catch (Exception)
                {
                    if (applyFixStackedCKEditorBug)
                    {
                        propertyControl.ApplyChanges();
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Cuts the caption after the first hyphen and then after the first colon, trimming each
        /// time. For example, "Home-Phone: Mobile" becomes "Phone: Mobile" and then "Mobile".
        /// </summary>
        private string GetLabelText(string editCaption)
        {
            if (editCaption.Contains("-"))
            {
                editCaption = editCaption.Substring(editCaption.IndexOf("-") + 1).Trim();
            }

            if (editCaption.Contains(":"))
            {
                editCaption = editCaption.Substring(editCaption.IndexOf(":") + 1).Trim();
            }

            return editCaption;
        }

        /// <summary>
        /// Returns both outputs as null when there are no tabs. Otherwise it builds a client-side
        /// strip whose TargetID points at the view panel's ID, with one tab per entry numbered from
        /// 1.
        /// </summary>
        private void CreateTabs(System.Reflection.PropertyInfo propertyGroup, out EPiServer.UI.WebControls.TabStrip tabStrip, out Panel tabsViewPanel, ICollection<Tab> tabs)
        {
            tabStrip = null;
            tabsViewPanel = null;

            if (tabs.Count <= 0)
            {
                return;
            }

            var propertyGroupName = propertyGroup.Name.Replace("-", "_");

            tabStrip = new EPiServer.UI.WebControls.TabStrip { ID = propertyGroupName + "_Tabs", GeneratesPostBack = false, TargetID = propertyGroupName + "_Tab_Panel" };
            tabsViewPanel = new Panel { CssClass = "epi-padding-small" };
            tabsViewPanel.Style["border-left"] = "1px solid #4D4D4D";
            tabsViewPanel.Style["border-right"] = "1px solid #4D4D4D";
            tabsViewPanel.Style["border-bottom"] = "1px solid #4D4D4D";
            tabsViewPanel.ID = propertyGroupName + "_Tab_Panel";

            var index = 1;

            foreach (var tab in tabs)
            {
                // A tab is hidden when the current page does not grant its RequiredAccess; its
                // panel is still built in CreateEditControls.
                var tabView = new EPiServer.UI.WebControls.Tab { Sticky = true, ID = propertyGroupName + "_Tab_" + index, Text = tab.Name, Visible = CurrentPage.QueryDistinctAccess(tab.RequiredAccess) };
                tabStrip.Controls.Add(tabView);
                index++;
            }
        }

        private string GetTabName(PageTypePropertyAttribute attribute)
        {
            var tab = GetTab(attribute);

            if (tab != null)
            {
                return tab.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null when no tab is set. It throws for a type that does not derive from Tab, Tab
        /// itself included. Otherwise it creates a fresh instance on each call, which requires a
        /// parameterless constructor.
        /// </summary>
        private Tab GetTab(PageTypePropertyAttribute attribute)
        {
            if (attribute.Tab == null)
            {
                return null;
            }

            if (!attribute.Tab.IsSubclassOf(typeof(Tab)))
            {
                throw new Exception("The Tab PageTypePropertyAttribute property must be set to a class that inherits PageTypeBuilder.Tab");
            }

            return Activator.CreateInstance(attribute.Tab) as Tab;
        }

        private System.Web.UI.HtmlControls.HtmlImage GenerateCommonImage()
        {
            return new System.Web.UI.HtmlControls.HtmlImage
            {
                Src = ThemeUtility.GetImageThemeUrl(Page, "Tools/LanguageProperty.gif"),
                Alt = EPiServer.Core.LanguageManager.Instance.Translate("/system/editutil/languagecommonpropertyicontooltiporiginal")
            };
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Nothing is stripped in default rendering; only edit rendering reaches the loop.
            if (RenderType == RenderType.Default || _tabPanels == null)
            {
                return;
            }

            foreach (var panel in _tabPanels.Where(panel => panel.Attributes["onclick"] != null))
            {
                panel.Attributes.Remove("onclick");
            }
        }
    }

    /// <summary>
    /// Treats two tabs as equal when they are the same reference, or when both are non-null and
    /// share a runtime type. Hashes come from Name, with null treated as empty, and a null tab
    /// hashes to 0.
    /// </summary>
    public class TabComparer : IEqualityComparer<Tab>
    {
        public bool Equals(Tab x, Tab y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }

            return x.GetType().Equals(y.GetType());
        }

        public int GetHashCode(Tab x)
        {
            if (!ReferenceEquals(x, null))
            {
                return (x.Name ?? string.Empty).GetHashCode();
            }

            return 0;
        }
    }
}
