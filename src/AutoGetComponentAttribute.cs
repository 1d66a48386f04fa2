/*
 * A marker attribute that may only be placed on classes. It carries no data and has no behaviour
 * of its own.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class)]
public class AutoGetComponentAttribute : Attribute
{
    public AutoGetComponentAttribute()
    {

    }
}
