// Stand-in for the embedded resources helper library (EmbeddedResourcesHandler namespace): an embedded resource's text.
using System.IO;
using System.Reflection;

namespace EmbeddedResourcesHandler
{
    public static class AssemblyExtensions
    {
        /// <summary>
        /// Reads the text of the resource with this full manifest name; throws when there is none.
        /// </summary>
        public static string GetFileString(this Assembly asm, string name)
        {
            using (var stream = asm.GetManifestResourceStream(name) ?? throw new FileNotFoundException("No embedded resource " + name))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
