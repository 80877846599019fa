// Stand-in for EasyEditor: the inspector attribute that shows an enum field as flags.
using System;

namespace EasyEditor
{
    /// <summary>
    /// Marks an enum field as a set of flags (an inspector hint: the values combine bitwise).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumFlagAttribute : Attribute
    {
    }
}
