/*
 * A serializable tree node for file paths. Each node keeps its full path, its child nodes and a
 * leaf flag. Enumerating a node yields only its direct children.
 */
using System;
using System.Collections.Generic;
using System.IO;

[Serializable]
public class FileNode : IEnumerable<FileNode>
{
    public string Path;
    public List<FileNode> Childs;

    public bool IsLeaf;

    public FileNode(string path, List<FileNode> childs, bool isLeaf)
    {
        Path = path;
        Childs = childs;
        IsLeaf = isLeaf;
    }
    public FileNode At(string pPath)
    {
        foreach (var child in Childs)
        {
            // Children store full paths, so pPath is relative to this node. For example, with Path
            // "Sprites" and pPath "Icons", the match is a child whose Path equals "Sprites/Icons"
            // joined with the platform separator.
            if(System.IO.Path.Combine(Path, pPath) == child.Path)
                return child;
        }
        
        throw new KeyNotFoundException(pPath + " is not found key under " + Path);
    }
    
    public IEnumerator<FileNode> GetEnumerator()
    {
        // A null child list enumerates as empty.
        if (Childs is not null)
            foreach (var child in Childs)
            {
                yield return child;
            }
    }
    
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
