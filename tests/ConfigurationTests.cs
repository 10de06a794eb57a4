/*
 * Checks how PropertyGroupProperty chooses the control it creates: the project's control when
 * there is no setting, and an exception with a fixed message when the configured type cannot be
 * loaded or does not implement IPropertyControl. Each failing case runs in a fresh application
 * domain with its own temporary configuration file, because ConfigurationManager reads one
 * configuration file per domain.
 */
using PageTypeBuilderUI.CustomProperties;
using System;
using System.IO;
using Xunit;

namespace Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void CreatesTheProjectsControlWithoutASetting()
        {
            Assert.IsType<PropertyGroupPropertyControl>(new PropertyGroupProperty().CreatePropertyControl());
        }

        [Theory]
        [InlineData("No.Such.Control, PageTypeBuilderUI", "The custom property group rendering control type 'No.Such.Control, PageTypeBuilderUI' could not be loaded.")]
        [InlineData("System.Object", "The custom property group rendering control type 'System.Object' does not implement EPiServer.Core.IPropertyControl.")]
        public void ThrowsForATypeThatIsNotAPropertyControl(string controlType, string message)
        {
            var configurationFile = Path.GetTempFileName();
            File.WriteAllText(configurationFile, "<configuration><configSections><section name=\"pageTypeBuilderUI\" type=\"PageTypeBuilderUI.Configuration.PageTypeBuilderUIConfiguration, PageTypeBuilderUI\" /></configSections>"
                + "<pageTypeBuilderUI customRenderingControlType=\"" + controlType + "\" /></configuration>");
            // The new domain shares the test's base directory, so it loads the same assemblies but
            // reads the temporary file as its configuration.
            var domain = AppDomain.CreateDomain(controlType, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configurationFile });

            // DoCallBack runs CreateControl inside that domain and carries its exception back.
            // Assert.Throws passes only for exactly System.Exception, not a subclass.
            var exception = Assert.Throws<Exception>(() => domain.DoCallBack(CreateControl));

            Assert.Equal(message, exception.Message);
            AppDomain.Unload(domain);
        }

        private static void CreateControl()
        {
            new PropertyGroupProperty().CreatePropertyControl();
        }
    }
}
