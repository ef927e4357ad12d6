/*
 * Lets the BinaryFormatter write a Color32 as four named byte values and rebuild it on read. The
 * key names in GetObjectData must match the ones read in SetObjectData.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Beldavik.Serialization.BinaryFormatter
{
    public class Color32Surrogate : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            Color32 color = (Color32)obj;
            info.AddValue("r", color.r);
            info.AddValue("g", color.g);
            info.AddValue("b", color.b);
            info.AddValue("a", color.a);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // obj is a boxed struct, so the cast works on a copy. The returned value is what the
            // formatter keeps.
            Color32 color = (Color32)obj;
            color.r = info.GetByte("r");
            color.g = info.GetByte("g");
            color.b = info.GetByte("b");
            color.a = info.GetByte("a");
            return color;
        }
    }
}
