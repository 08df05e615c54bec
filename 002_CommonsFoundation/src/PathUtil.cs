using System;
using System.IO;
using System.Text;

namespace Commons.Foundation
{
    public static class PathUtil
    {
        /// <summary>Folder of the running application (AppDomain base directory).</summary>
        public static string BaseDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static string GetPathFromBaseDirectory(string relativePath)
        {
            return Path.Combine(BaseDirectory, relativePath);
        }

        /// <summary>Same folder, other file name: ("C:\d\a.mdf", "b.ss") gives "C:\d\b.ss".</summary>
        public static string ChangeFileName(this string path, string fileName)
        {
            return Path.Combine(Path.GetDirectoryName(path), fileName);
        }
    }

    public static class FileUtil
    {
        /// <summary>A null encoding writes UTF-8 without BOM, as File.WriteAllLines does.</summary>
        public static void WriteAllLines(string path, string[] lines, Encoding encoding = null)
        {
            if (encoding == null)
                File.WriteAllLines(path, lines);
            else
                File.WriteAllLines(path, lines, encoding);
        }
    }
}
