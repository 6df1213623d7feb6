/*
 * Joins path pieces with the platform's Path.Combine and then turns every backslash into a forward
 * slash, optionally trimming one leading or trailing slash.
 */
using System.IO;

namespace Pelmelio.Core.Utils
{
    public class PathUtils
    {
        public static string Combine(string path1, string path2)
        {
           return SanitizePath( Path.Combine(path1, path2));
        }

        public static string Combine(params string[] paths)
        {
            if (paths == null)
            {
                return null;
            }

            // Starting from an empty string lets the first piece pass through unchanged, so
            // combining a\b and c ends as a/b/c; a null array returns null.
            string lastPath = string.Empty;
            for (int i = 0; i < paths.Length; i++)
            {
                lastPath = Combine(lastPath, paths[i]);
            }

            return lastPath;
        }

        public static string SanitizePath(string path, bool removeLastSeparator = false, bool removeFirstSeparator = false)
        {
            string resultPath = null;
            if (path != null)
            {
                resultPath = path.Replace("\\", "/");
                // Each trim removes at most one slash, and backslashes were converted first, so a
                // trailing backslash also counts.
                if (removeLastSeparator && resultPath.Length > 0)
                {
                    string lastChar  = resultPath.Substring(resultPath.Length -1);
                    if(lastChar.Equals("/"))
                    {
                        resultPath = resultPath.Substring(0, resultPath.Length - 1);
                    }
                }

                if(removeFirstSeparator && resultPath.Length > 0)
                {
                    string firstChar  = resultPath.Substring(0, 1);
                    if(firstChar.Equals("/"))
                    {
                        resultPath = resultPath.Substring(1);
                    }
                }
            }
            return resultPath;
        }

        public static string GetFullDirectoryName(string path)
        {
            return SanitizePath(Path.GetFullPath(Path.GetDirectoryName(path)));
        }
    }
}
