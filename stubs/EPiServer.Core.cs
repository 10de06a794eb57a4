/*
 * Plain stand-in of the EPiServer CMS host (not the real product): the page, property and
 * translation members that src/ calls, so that the project's code runs outside the CMS.
 */
using EPiServer.Security;
using EPiServer.Web.PropertyControls;
using System.Collections.ObjectModel;

namespace EPiServer.Core
{
    public enum RenderType { Default, Edit }

    public enum TableRowLayout { Default, Wide }

    public interface IPropertyControl
    {
        PropertyData PropertyData { get; set; }
        PropertyDataCollection Properties { get; set; }
        RenderType RenderType { get; set; }
        TableRowLayout RowLayout { get; }
        void SetupControl();
        void ApplyChanges();
    }

    public abstract class PropertyData
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public string DisplayName { get; set; }

        public string TranslateDisplayName()
        {
            return DisplayName ?? Name;
        }

        public abstract IPropertyControl CreatePropertyControl();
    }

    public class PropertyString : PropertyData
    {
        public override IPropertyControl CreatePropertyControl()
        {
            return new PropertyStringControl();
        }
    }

    /// <summary>A long text, edited in a wide row.</summary>
    public class PropertyLongString : PropertyString
    {
        public override IPropertyControl CreatePropertyControl()
        {
            return new PropertyLongStringControl();
        }
    }

    /// <summary>
    /// A name that is not in the collection throws KeyNotFoundException in this stub, as
    /// KeyedCollection does, unlike EPiServer's collection, which gives null.
    /// </summary>
    public class PropertyDataCollection : KeyedCollection<string, PropertyData>
    {
        protected override string GetKeyForItem(PropertyData item)
        {
            return item.Name;
        }
    }

    public class PageData
    {
        public int PageTypeID { get; set; }
        public PropertyDataCollection Property { get; } = new PropertyDataCollection();
        public AccessLevel Access { get; set; } = AccessLevel.FullAccess;

        public bool QueryDistinctAccess(AccessLevel access)
        {
            return (Access & access) == access;
        }
    }

    public class PropertyControlClassFactory
    {
        public static PropertyControlClassFactory Instance { get; } = new PropertyControlClassFactory();

        public IPropertyControl CreatePropertyControl(PropertyData propertyData)
        {
            return propertyData.CreatePropertyControl();
        }
    }

    /// <summary>Has no language files: a key translates to itself.</summary>
    public class LanguageManager
    {
        public static LanguageManager Instance { get; } = new LanguageManager();

        public string Translate(string key)
        {
            return key;
        }
    }
}

namespace EPiServer.Security
{
    [System.Flags]
    public enum AccessLevel { NoAccess = 0, Read = 1, Create = 2, Edit = 4, Delete = 8, Publish = 16, Administer = 32, FullAccess = 63 }
}

namespace EPiServer.PlugIn
{
    public class PageDefinitionTypePlugInAttribute : System.Attribute
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }
}
