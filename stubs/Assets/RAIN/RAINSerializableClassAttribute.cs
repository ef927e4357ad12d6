// Stand-in for RAIN AI's RAINSerializableClass attribute: marks a class that RAIN keeps in its own serialized data.
using System;

namespace RAIN.Serialization
{
    /// <summary>
    /// Marks a class whose instances RAIN serializes. Here an AI keeps its elements by type (see AI).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RAINSerializableClassAttribute : Attribute
    {
    }
}
