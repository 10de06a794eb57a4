/*
 * Gives a string-based page property whose editing control type comes from configuration. Each
 * call to CreatePropertyControl loads the type named there, creates an instance, and returns it as
 * the control. It throws when the type can't be loaded or doesn't implement IPropertyControl.
 */
using EPiServer.Core;
using EPiServer.PlugIn;
using PageTypeBuilderUI.Configuration;
using System;

namespace PageTypeBuilderUI.CustomProperties
{
    [Serializable]
    [PageDefinitionTypePlugIn(DisplayName = "PropertyGroupProperty", Description = "Property used for rendering property groups")]
    public class PropertyGroupProperty : PropertyString
    {
        public override IPropertyControl CreatePropertyControl()
        {
            var configuration = PageTypeBuilderUIConfiguration.GetConfiguration();
            // Type.GetType returns null rather than throwing when the name can't be resolved,
            // which is why the null check follows.
            var controlType = Type.GetType(configuration.CustomRenderingControlType);

            if (controlType == null)
            {
                throw new Exception(string.Format("The custom property group rendering control type '{0}' could not be loaded.", configuration.CustomRenderingControlType));
            }

            // Activator.CreateInstance needs a parameterless constructor; the "as" cast yields
            // null for a type that doesn't implement IPropertyControl.
            var result = Activator.CreateInstance(controlType) as IPropertyControl;

            if (result == null)
            {
                throw new Exception(string.Format("The custom property group rendering control type '{0}' does not implement {1}.", configuration.CustomRenderingControlType, typeof(IPropertyControl).FullName));
            }

            return result;
        }
    }
}
