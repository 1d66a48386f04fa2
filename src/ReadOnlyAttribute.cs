/*
 * A field-only PropertyAttribute that stores a runtimeOnly flag, false by default, for whatever
 * draws the field.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class ReadOnlyAttribute : PropertyAttribute
{
	public readonly bool runtimeOnly;
        
	public ReadOnlyAttribute(bool runtimeOnly = false)
	{
		this.runtimeOnly = runtimeOnly;
	}	
}
