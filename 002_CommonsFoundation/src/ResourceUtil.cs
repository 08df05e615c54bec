/*
 * Finds a named resource, first as a file on disk and then as a manifest resource embedded in an
 * assembly, and returns a stream or a loaded XML document. GetResource tries the path built from
 * directory and name, resolving a relative path against the process current directory. It then
 * falls back to the embedded lookup and throws if both fail. The embedded lookup searches the
 * executing assembly before loading the named one, and matches any manifest name ending in a dot
 * plus the requested name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Commons.Foundation
{
    public class ResourceUtil
    {
        public static XmlDocument GetXmlResource(string assembly, string directory, string name)
        {
            // The document is fully loaded before the using block ends, so disposing the stream
            // here is safe for the returned document.
            using (Stream resourceStream = GetResource(assembly, directory, name))
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver stops Load from fetching external DTDs or entities referenced by
                // the resource.
                doc.XmlResolver = null;
                doc.Load(resourceStream);
                return doc;
            }
        }

        public static Stream GetResource(string assembly, string directory, string name)
        {
            Stream stream = null;
            // A null directory skips the disk check, and a null assembly skips the embedded check;
            // with both null the method always throws.
            if (directory != null)
            {
                string resourceFileName = Path.Combine(directory, name);
                string resourcePath = GetFilePath(resourceFileName);
                // The FileStream is opened read-only and handed to the caller, who must dispose
                // it.
                if (File.Exists(resourcePath))
                    stream = new FileStream(resourcePath, FileMode.Open, FileAccess.Read);
            }

            if (stream == null && assembly != null)
                stream = GetEmbeddedResource(assembly, name);

            if (stream == null)
                throw new ApplicationException(string.Format("Resource '{0}' was not found in directory '{1}' or assembly '{2}' ", name, directory, assembly));

            return stream;
        }

        static string GetFilePath(string fileName)
        {
            // A rooted path is used as given, so an absolute directory ignores the current
            // directory.
            if (Path.IsPathRooted(fileName)) return fileName;
            return Path.GetFullPath(Path.Combine(GetCurrentDirectory(), fileName));
        }

        static string GetCurrentDirectory()
        {
            return Environment.CurrentDirectory;
        }

        public static Stream GetEmbeddedResource(string assemblyName, string resourceName)
        {
            // The assembly containing this code is searched first, so its resource wins over one
            // with the same name in the named assembly.
            Stream stream = GetEmbeddedResource(Assembly.GetExecutingAssembly(), resourceName);
            if (stream != null) return stream;

            // Assembly.Load resolves by name and throws if the assembly cannot be found.
            Assembly assembly = Assembly.Load(assemblyName);
            return GetEmbeddedResource(assembly, resourceName);
        }

        public static Stream GetEmbeddedResource(Assembly assembly, string resourceName)
        {
            foreach (string resource in assembly.GetManifestResourceNames())
            {
                // Manifest names carry a namespace prefix, so "App.Data.config.xml" matches
                // "config.xml" but "myconfig.xml" would not. The first match in manifest order is
                // returned.
                if (resource.EndsWith("." + resourceName))
                {
                    return assembly.GetManifestResourceStream(resource);
                }
            }
            return null;
        }

        public static string GetEmbeddedResourceContents(string resourceName, Assembly assembly = null)
        {
            // GetCallingAssembly gives the assembly of the method that called this one.
            if (assembly == null) assembly = Assembly.GetCallingAssembly();
            Stream stream = GetEmbeddedResource(assembly, resourceName);
            if (stream == null) return null;

            return new StreamReader(stream).ReadToEnd();
        }
    }
}
