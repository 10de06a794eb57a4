/*
 * Small working replacement of the PageTypeBuilder library (not the real one): page type classes,
 * their property attributes and tabs, and the reflection helpers, only as far as src/ calls them.
 */
using EPiServer.Security;
using PageTypeBuilder.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PageTypeBuilder
{
    public abstract class Tab
    {
        public abstract string Name { get; }
        public abstract AccessLevel RequiredAccess { get; }
        public abstract int SortIndex { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PageTypePropertyAttribute : Attribute
    {
        public string EditCaption { get; set; }
        public int SortOrder { get; set; }
        public Type Tab { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PageTypePropertyGroupAttribute : Attribute
    {
        public string EditCaptionPrefix { get; set; }
        public int StartSortOrderFrom { get; set; }
    }
}

namespace PageTypeBuilder.Abstractions
{
    using EPiServer.DataAbstraction;

    public interface IPageType
    {
        IEnumerable<PageDefinition> Definitions { get; }
    }

    public class WrappedPageType : IPageType
    {
        private readonly PageType _pageType;

        public WrappedPageType(PageType pageType)
        {
            _pageType = pageType;
        }

        public IEnumerable<PageDefinition> Definitions => _pageType.Definitions;
    }
}

namespace PageTypeBuilder.Discovery
{
    public class PageTypeResolver
    {
        private readonly Dictionary<int, Type> _types = new Dictionary<int, Type>();

        public static PageTypeResolver Instance { get; } = new PageTypeResolver();

        /// <summary>Records the class of a page type id; a site does so for each page type class.</summary>
        public void AddPageType(int pageTypeId, Type pageTypeType)
        {
            _types[pageTypeId] = pageTypeType;
        }

        public Type GetPageTypeType(int pageTypeId)
        {
            Type type;
            return _types.TryGetValue(pageTypeId, out type) ? type : null;
        }
    }

    /// <summary>A page property as a page type class declares it.</summary>
    public class PageTypePropertyDefinition
    {
        /// <summary>
        /// This stub drops the propertyType and pageType arguments, which the library's class keeps
        /// as properties.
        /// </summary>
        public PageTypePropertyDefinition(string name, Type propertyType, IPageType pageType, PageTypePropertyAttribute pageTypePropertyAttribute)
        {
            Name = name;
            PageTypePropertyAttribute = pageTypePropertyAttribute;
        }

        public string Name { get; }
        public PageTypePropertyAttribute PageTypePropertyAttribute { get; }
    }
}

namespace PageTypeBuilder.Reflection
{
    public static class ReflectionExtensions
    {
        public static IEnumerable<PropertyInfo> GetPublicOrPrivateProperties(this Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        }

        public static IEnumerable<T> GetCustomAttributes<T>(this PropertyInfo propertyInfo)
        {
            return propertyInfo.GetCustomAttributes(typeof(T), true).OfType<T>();
        }
    }
}
