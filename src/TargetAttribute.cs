/*
 * A marker attribute for fields. It has no members and no behaviour of its own.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class TargetAttribute : Attribute
{
}
