using System;

namespace Beldavik.Saving
{
    /// <summary>
    /// Marks an IComponentSerializer as the one that saves components of the given type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomSerializerAttribute : Attribute
    {
        public CustomSerializerAttribute(Type componentType)
        {
            ComponentType = componentType;
        }

        public Type ComponentType { get; private set; }
    }
}
