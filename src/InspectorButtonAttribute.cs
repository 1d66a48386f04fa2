/*
 * An attribute that carries a button name and an optional divider text. It has no AttributeUsage,
 * so it may be placed on any target.
 */
using System;
using UnityEngine;

public class InspectorButtonAttribute : System.Attribute
{
    public string Name { get; }
    public string Divider { get; }
    
    public InspectorButtonAttribute(string pName)
    {
        Name = pName;
        Divider = null;
    }

    public InspectorButtonAttribute(string pName, string pDivider)
    {
        Name = pName;
        Divider = pDivider;
    }
}
