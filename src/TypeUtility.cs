/*
 * Reports whether a boxed value has a built-in numeric type code. Char and bool count as
 * non-numeric.
 */
using UnityEngine;

public static class TypeUtility
{
    public static bool IsNumericType(this object o)
    {
        // An enum reports its underlying type's code, so a boxed enum returns true. A null o
        // throws at GetType.
        switch (System.Type.GetTypeCode(o.GetType()))
        {
            case System.TypeCode.Byte:
            case System.TypeCode.SByte:
            case System.TypeCode.UInt16:
            case System.TypeCode.UInt32:
            case System.TypeCode.UInt64:
            case System.TypeCode.Int16:
            case System.TypeCode.Int32:
            case System.TypeCode.Int64:
            case System.TypeCode.Decimal:
            case System.TypeCode.Double:
            case System.TypeCode.Single:
                return true;
            default:
                return false;
        }
    }
}
