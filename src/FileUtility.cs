/*
 * Writes and reads whole byte arrays as files. Each file is named by a path relative to the save
 * root, which both methods build the same way.
 */
using System.IO;
using UnityEngine;

public static class FileUtility
{
    public static void Save(string pPath, byte[] pBytes)
    {
        // Paths sit under a Save folder in persistentDataPath, created on the first save.
        var path = Path.Combine(Application.persistentDataPath,"Save", pPath);
        // CreateDirectory makes every missing level and does nothing for levels that exist. So
        // pPath "slots/1.dat" also creates the slots folder.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // Any existing file is removed first, so the new file holds only pBytes.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        
        using (FileStream fs = File.Create(path))
        {
            fs.Write(pBytes);
        }
    }

    public static byte[] Load(string pPath)
    {
        var path = Path.Combine(Application.persistentDataPath,"Save", pPath);
        if (File.Exists(path))
        {
            return File.ReadAllBytes(path);
        }
        // The message names the relative path that was passed in, not the full path.
        throw new FileNotFoundException("[FileUtility] : file in path " + pPath + " not exists");
    }
}
