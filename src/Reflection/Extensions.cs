/*
 * Reflection helpers that find property-group members on a page class and turn a group's members
 * into PageTypePropertyDefinitions. Group properties are those carrying
 * PageTypePropertyGroupAttribute. Each member with PageTypePropertyAttribute becomes a definition
 * named "Group-Member", with its caption and sort order shifted by the group's attribute. The
 * editing control uses these names to find page properties and splits on the first hyphen to get
 * back to the member.
 */
using PageTypeBuilder;
using PageTypeBuilder.Abstractions;
using PageTypeBuilder.Discovery;
using PageTypeBuilder.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PageTypeBuilderUI.Reflection
{
    internal static class Extensions
    {
        public static IEnumerable<PropertyInfo> GetPageTypePropertyGroupProperties(this Type pageTypeType)
        {
            return pageTypeType.GetPublicOrPrivateProperties().Where(propertyInfo => propertyInfo.HasAttribute(typeof(PageTypePropertyGroupAttribute)));
        }

        public static bool HasAttribute(this MemberInfo memberInfo, Type attributeType)
        {
            // Because inherit is false, only attributes declared on this member itself are seen.
            return memberInfo.GetCustomAttributes(attributeType, false).Length > 0;
        }

        public static T GetPropertyAttribute<T>(this PropertyInfo propertyInfo)
        {
            // FirstOrDefault yields default(T), which is null for attribute classes, when the
            // property carries no such attribute.
            return propertyInfo.GetCustomAttributes<T>().FirstOrDefault();
        }

        private static string ResolvePropertyName(string currentHierarchy, string propertyName)
        {
            // For example, ("Address", "Street") gives "Address-Street", while an empty hierarchy
            // gives "Street".
            return string.IsNullOrEmpty(currentHierarchy) ? propertyName : currentHierarchy + "-" + propertyName;
        }

        /// <summary>
        /// Changes the passed attribute in place and returns it. With prefix "Home " and caption
        /// "Street", the caption becomes "Home Street". With StartSortOrderFrom 100 and SortOrder
        /// 5, the sort order becomes 105; zero or a negative start leaves it unchanged. A null
        /// group attribute changes nothing.
        /// </summary>
        private static PageTypePropertyAttribute AdjustPropertyGroupAttributeProperties(PageTypePropertyAttribute attribute, PageTypePropertyGroupAttribute groupAttribute)
        {
            if (groupAttribute != null)
            {
                if (!string.IsNullOrEmpty(groupAttribute.EditCaptionPrefix))
                {
                    attribute.EditCaption = groupAttribute.EditCaptionPrefix + attribute.EditCaption;
                }
                if (groupAttribute.StartSortOrderFrom > 0)
                {
                    attribute.SortOrder = groupAttribute.StartSortOrderFrom + attribute.SortOrder;
                }
            }

            return attribute;
        }

        /// <summary>
        /// Yields lazily, one definition per member that has PageTypePropertyAttribute, in the
        /// order the properties are returned. Members without that attribute are skipped.
        /// </summary>
        public static IEnumerable<PageTypePropertyDefinition> GetPropertyGroupPropertyDefinitions(this IPageType pageType, PropertyInfo propertyGroupProperty)
        {
            PageTypePropertyGroupAttribute groupAttribute = propertyGroupProperty.GetPropertyAttribute<PageTypePropertyGroupAttribute>();

            // Load any properties defined directly in the property group class
            var properties = propertyGroupProperty.PropertyType.GetPublicOrPrivateProperties();

            foreach (var propertyInfo in properties)
            {
                // Get the PageTypePropertyAttribute
                var attribute = propertyInfo.GetPropertyAttribute<PageTypePropertyAttribute>();

                if (attribute == null)
                {
                    continue;
                }

                // The group property's own name forms the prefix, matching the "Group-Member"
                // names the editing control expects.
                var resolvedPropertyName = ResolvePropertyName(propertyGroupProperty.Name, propertyInfo.Name);
                attribute = AdjustPropertyGroupAttributeProperties(attribute, groupAttribute);
                yield return new PageTypePropertyDefinition(resolvedPropertyName, propertyInfo.PropertyType, pageType, attribute);
            }
        }
    }
}
