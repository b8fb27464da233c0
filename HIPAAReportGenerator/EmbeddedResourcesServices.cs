using System.IO;
using System.Linq;
using System.Reflection;

namespace HIPAAReportGenerator
{
    /// <summary>
    /// Looks up resources embedded in this assembly only, matching names by suffix because manifest
    /// names carry a namespace prefix.
    /// </summary>
    internal static class EmbeddedResourcesServices
    {
        private static readonly Assembly Assembly;

        static EmbeddedResourcesServices()
        {
            Assembly = Assembly.GetExecutingAssembly();
        }

        /// <summary>
        /// Returns a copy in memory, positioned at its start, so the manifest stream can be released
        /// at once; the caller owns the returned stream. If several names end with the filename,
        /// the first one listed is used.
        /// </summary>
        public static MemoryStream GetFileStream(string filename)
        {
            var f = Assembly.GetManifestResourceNames().FirstOrDefault(names => names.EndsWith(filename));

            if (string.IsNullOrEmpty(f))
                throw new FileNotFoundException($"{filename} doesn't exist in the application embedded resources");

            var fileStream = Assembly.GetManifestResourceStream(f);
            var memoryStream = new MemoryStream();

            fileStream.CopyTo(memoryStream);

            fileStream.Close();
            fileStream.Dispose();
            memoryStream.Position = 0;

            return memoryStream;
        }

        public static string GetFileString(string filename)
        {
            using (var file = GetFileStream(filename))
                using (var reader = new StreamReader(file))
                    return reader.ReadToEnd();
        }

        /// <summary>
        /// By default this is a case-insensitive suffix match, so "summary.docx" finds any resource
        /// ending in it. With partialNameMatch false, the whole manifest name must be given.
        /// </summary>
        public static bool FileExists(string name, bool partialNameMatch = true, bool caseSensitive = false)
        {

            var resourceNames = caseSensitive
                ? Assembly.GetManifestResourceNames()
                : Assembly.GetManifestResourceNames().Select(s => s.ToLower());

            if(!caseSensitive) name = name.ToLower();

            return partialNameMatch ? resourceNames.Any(f => f.EndsWith(name)) : resourceNames.Any(f => f == name);
        }

    }
}
