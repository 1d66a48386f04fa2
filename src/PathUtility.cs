/*
 * Removes the last extension and keeps the folder: "a/b/c.tar.gz" becomes "a/b/c.tar", joined with
 * the platform separator.
 */
using System.IO;

public static class PathUtility
{
    public static string GetPathWithoutExtension(string pPath)
    {
        return Path.Combine(Path.GetDirectoryName(pPath), Path.GetFileNameWithoutExtension(pPath));
    }
}
