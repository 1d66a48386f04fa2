/*
 * Enums for xLua's hotfix options and lazily bound member kinds. Each HotfixFlag value is a
 * separate bit, so flags combine with bitwise or.
 */
using System;
using UnityEngine;
using XLua.Cast;
using XLua.TemplateEngine;

namespace XLua {
    [Flags]
    public enum HotfixFlag
    {
        Stateless = 0,
        /// <summary>
        /// Obsolete with error set to true, so any code that uses this value fails to compile.
        /// </summary>
        [Obsolete("use xlua.util.state instead!", true)]
        Stateful = 1,
        ValueTypeBoxing = 2,
        IgnoreProperty = 4,
        IgnoreNotPublic = 8,
        Inline = 0x10,
        IntKey = 0x20,
        AdaptByDelegate = 0x40,
        IgnoreCompilerGenerated = 0x80,
        NoBaseProxy = 0x100,
    }

    public enum LazyMemberTypes
    {
        Method,
        FieldGet,
        FieldSet,
        PropertyGet,
        PropertySet,
        Event,
    }

}
