/*
 * Represents one virtual file whose content comes from a resource name. When physicalResource is
 * true, the name is a file path opened read-only. Otherwise it names a manifest resource in the
 * assembly that contains this class.
 */
using System.IO;
using System.Reflection;
using System.Web.Hosting;

namespace PageTypeBuilderUI
{
    internal class ResourceVirtualFile : VirtualFile
    {
        private readonly string resourceName;
        private readonly bool physicalResource;

        public ResourceVirtualFile(string virtualPath, string resourceName, bool physicalResource)
            : base(virtualPath)
        {
            this.resourceName = resourceName;
            this.physicalResource = physicalResource;
        }

        public override Stream Open()
        {
            // File.OpenRead throws FileNotFoundException for a missing path, while
            // GetManifestResourceStream returns null for an unknown resource name.
            return physicalResource ?
                File.OpenRead(resourceName) :
                Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
        }
    }
}
