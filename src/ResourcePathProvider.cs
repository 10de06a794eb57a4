/*
 * Serves a single virtual path from a resource and hands every other path to the previous provider
 * in the chain. Paths are compared without regard to case. A match yields a ResourceVirtualFile,
 * which opens the embedded resource or the on-disk file that the physicalResource flag selects.
 */
using System.Web.Hosting;

namespace PageTypeBuilderUI
{
    internal class ResourcePathProvider : VirtualPathProvider
    {
        private readonly string virtualPath;
        private readonly string resourceName;
        private readonly bool physicalResource;

        public ResourcePathProvider(string virtualPath, string resourceName, bool physicalResource)
        {
            this.virtualPath = virtualPath;
            this.resourceName = resourceName;
            this.physicalResource = physicalResource;
        }

        public override bool FileExists(string virtualPath)
        {
            // A matching path answers true without opening the resource. Any other path falls
            // through to Previous.
            return string.Compare(virtualPath, this.virtualPath, true) == 0 || Previous.FileExists(virtualPath);
        }

        public override VirtualFile GetFile(string virtualPath)
        {
            // Each request for the matching path builds a new ResourceVirtualFile from the stored
            // settings.
            return string.Compare(virtualPath, this.virtualPath, true) != 0 ?
                Previous.GetFile(virtualPath) :
                new ResourceVirtualFile(this.virtualPath, this.resourceName, this.physicalResource);
        }
    }
}
