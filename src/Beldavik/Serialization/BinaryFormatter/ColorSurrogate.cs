/*
 * Serialization surrogate that writes a Color as four named floats and rebuilds it from them.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Beldavik.Serialization.BinaryFormatter
{
    public class ColorSurrogate : ISerializationSurrogate
    {
        /// <summary>
        /// The channels are stored under the names r, g, b and a, and SetObjectData reads them back
        /// by the same names.
        /// </summary>
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            Color color = (Color)obj;
            info.AddValue("r", color.r);
            info.AddValue("g", color.g);
            info.AddValue("b", color.b);
            info.AddValue("a", color.a);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // Unboxing copies the struct, so the channels are set on the copy; the returned value,
            // not obj, carries them.
            Color color = (Color)obj;
            color.r = info.GetSingle("r");
            color.g = info.GetSingle("g");
            color.b = info.GetSingle("b");
            color.a = info.GetSingle("a");
            return color;
        }
    }
}
