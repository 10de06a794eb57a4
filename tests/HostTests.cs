/*
 * Runs the example site in-process through Host.Start and Process, the same calls the HttpListener
 * loop makes. It checks the rendered edit page and the configured resource path.
 */
using Example;
using System;
using System.IO;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>Runs the example site as its host does.</summary>
    public class HostTests
    {
        /// <summary>
        /// The example site folder, found four levels above the test output folder.
        /// </summary>
        private static readonly string SiteFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../example/site"));
        /// <summary>
        /// Lazy, so the site's domain is created once, on first use, and both tests share it.
        /// </summary>
        private static readonly Lazy<Host> Site = new Lazy<Host>(() => Host.Start(SiteFolder));

        private static string Get(string path, out int status)
        {
            string contentType;
            // Sends a GET with no content type and an empty body.
            return Encoding.UTF8.GetString(Site.Value.Process("GET", path, null, new byte[0], out status, out contentType));
        }

        [Fact]
        public void ServesTheEditPageWithTheGroupsRows()
        {
            int status;
            var html = Get("/Edit.aspx", out status);

            Assert.Equal(200, status);
            // Expects the required mark on Name, "Mobile" as the phone label with an image after
            // it, Notes, then the Social tab and its panel holding the Twitter value.
            Assert.Matches("<span>Name<span style=\"margin-left:3px\">\\*</span></span>.*<span>Mobile</span><img .*<span>Notes</span>.*>Social</span>.*Contact_TabViewPanel_1.*value=\"@ada\"", html.Replace("\n", " "));
        }

        [Fact]
        public void ServesTheConfiguredPathFromItsFileAndOtherPathsAsBefore()
        {
            int status;
            var file = File.ReadAllText(Path.Combine(SiteFolder, "Resources/PropertyGroup.css"));

            // The configured virtual path matches regardless of case and returns the file's text;
            // the file is also served at its own path.
            Assert.Equal(file, Get("/pagetypebuilderui/PROPERTYGROUP.CSS", out status));
            Assert.Equal(file, Get("/Resources/PropertyGroup.css", out status));
            Get("/PageTypeBuilderUI/Other.css", out status);
            // Another file under the configured path gives 404.
            Assert.Equal(404, status);
        }
    }
}
