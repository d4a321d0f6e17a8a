/*
 * Resolves a relative path of '/'-separated parts against a current folder path. Each leading ".."
 * part drops one folder from the end of the current path before the rest of the new path is
 * appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FileHandler
{
    static class PathParser
    {
        public static string ParsePath(string currentFolderPath, string newPath)
        {
            // An empty current path returns newPath unchanged.
            if (currentFolderPath == string.Empty)
                return newPath;

            // A current path that contains a dot, or ends in ':' or '*', is returned as it is, and
            // newPath is ignored.
            if (currentFolderPath.Contains(".") || currentFolderPath.LastIndexOf(':') == (currentFolderPath.Length - 1) || currentFolderPath.LastIndexOf('*') == (currentFolderPath.Length - 1))
                return currentFolderPath;

            string[] pathParts = currentFolderPath.Split('/');
            string[] newPathParts = newPath.Split('/');

            int lastFolderInCurrentFolderPath = pathParts.Length - 1;
            int updirs = 0;
            foreach (string part in newPathParts)
            {
                if (!part.Equals(".."))
                    break;

                lastFolderInCurrentFolderPath--;
                updirs++;
            }
            // Throws when newPath is made only of ".." parts, such as "../..". Extra ".." beyond
            // the current depth simply discard the whole current path.
            if (updirs > (newPathParts.Length - 1))
                throw new Exception("Invalid path reference " + newPath + " in " + currentFolderPath + ".");

            string combination = string.Empty;

            for (int i = 0; i <= lastFolderInCurrentFolderPath; i++)
                combination += pathParts[i] + '/';

            for (int i = updirs; i <= (newPathParts.Length - 1); i++)
                combination += newPathParts[i] + '/';

            // Example: "a/b/c" with "../d" builds "a/b/" + "d/" and returns "a/b/d". Doubled
            // slashes from empty parts are collapsed: "a/b/" with "x" builds "a/b//x", which is
            // returned as "a/b/x".
            return combination.Remove(combination.LastIndexOf('/')).Replace("//", "/");
        }
    }
}
