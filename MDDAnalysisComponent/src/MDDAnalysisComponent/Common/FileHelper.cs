using System;
using System.IO;

namespace MDDAnalysisComponent.Common
{
    /// <summary>
    /// Helper class for file path manupilation
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Retrieving the path relative to a certain directory, in which this (absolute) path is inside.
        /// </summary>
        /// <param name="absolutePath">The absolute path.</param>
        /// <param name="relativeTo">The directory relative to which this abolute path is inside.</param>
        public static string GetRelativePath(this string absolutePath, string relativeTo)
        {
            // Both arguments must be absolute; a relative path makes the Uri constructor throw
            // UriFormatException.
            var pathUri = new Uri(absolutePath);
            var folder = relativeTo;
            // A missing trailing separator is added because MakeRelativeUri treats the last
            // segment without one as a file, so "C:\a\b" would give results relative to "C:\a".
            if (!relativeTo.EndsWith("" + Path.DirectorySeparatorChar))
            {
                folder += Path.DirectorySeparatorChar;
            }
            var folderUri = new Uri(folder);
            // Unescaping turns %20 and similar escapes from the Uri back into plain characters,
            // and forward slashes become the platform separator.
            return Uri.UnescapeDataString(
                folderUri.MakeRelativeUri(pathUri)
                    .ToString().Replace('/', Path.DirectorySeparatorChar)
                );
        }
    }
}
