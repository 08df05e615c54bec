/*
 * Supplies assemblies the runtime fails to load by handling AppDomain.AssemblyResolve. Callers
 * fill Assemblies, Folders and ParentFolders first and then call Initialize once. Initialize turns
 * ParentFolders into concrete directories, appends Folders and attaches the handler. After that,
 * only changes to Assemblies still matter, because the handler reads that list on each call. The
 * handler tries the listed files, then the folders, then a partial-name load, and throws if all of
 * them fail.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

namespace Commons.Reflection
{
    public class AssemblyResolver
    {
        private readonly string rootFolder;

        public List<string> Assemblies = new List<string>();
        public List<string> Folders = new List<string>();
        public List<string> ParentFolders = new List<string>();
        List<string> assemblyFolders = new List<string>();

        public AssemblyResolver(string rootFolder = null)
        {
            this.rootFolder = rootFolder;
        }

        public void Initialize()
        {
            foreach (string parentFolder in ParentFolders)
            {
                // Walks from rootFolder up through its ancestors and keeps the first one that
                // contains parentFolder; the drive root itself is never probed. Example:
                // rootFolder C:\a\b with "lib" probes C:\a\b\lib, then C:\a\lib, but not C:\lib. A
                // null rootFolder skips the walk entirely.
                for (var current = rootFolder; Path.GetPathRoot(current) != current; current = Path.GetDirectoryName(current))
                {
                    var folder = Path.Combine(current, parentFolder);
                    if (Directory.Exists(folder))
                    {
                        if (assemblyFolders.Contains(folder) == false)
                            assemblyFolders.Add(folder);
                        break;
                    }
                }
            }

            foreach (string folder in Folders)
                assemblyFolders.Add(folder);

            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolve);
        }

        private Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var assemblyName = args.Name;

            if (assemblyName.Contains(","))
                assemblyName = assemblyName.Substring(0, assemblyName.IndexOf(","));

            // Returning null lets the runtime fall back to generating serializer code instead of
            // failing on a missing serializer assembly, and to the neutral resources when a
            // satellite resource assembly is missing.
            if (assemblyName.Contains(".XmlSerializers") || assemblyName.EndsWith(".resources", StringComparison.OrdinalIgnoreCase))
                return null;

            foreach (string fileName in Assemblies)
            {
                // The comparison is exact and case-sensitive on the file name without its
                // extension.
                if (Path.GetFileNameWithoutExtension(fileName) == assemblyName)
                    return Assembly.LoadFrom(fileName);
            }

            foreach (string folder in assemblyFolders)
            {
                var filePath = Path.Combine(folder, assemblyName + ".dll");
                // In each folder a .dll is preferred over an .exe of the same name.
                if (File.Exists(filePath) == false)
                    filePath = Path.ChangeExtension(filePath, ".exe");
                if (File.Exists(filePath))
                    return Assembly.LoadFrom(filePath);
            }

            // The handler is detached around LoadWithPartialName so that a failed lookup there
            // cannot re-enter this method.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolve);

            var assembly = Assembly.LoadWithPartialName(assemblyName);

            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolve);

            if (assembly != null)
                return assembly;

            var error = string.Join("\n", assemblyFolders.ToArray());
            throw new ApplicationException(string.Format("Couldn't resolve assembly reference '{0}' after checking all these folders:\n{1}", args.Name, error));
        }
    }
}
