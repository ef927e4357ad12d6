/*
 * Lets the BinaryFormatter store a Vector2 as two named floats, x and y, and rebuild it on read.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Beldavik.Serialization.BinaryFormatter
{
    public class Vector2Surrogate : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            Vector2 vector = (Vector2)obj;
            info.AddValue("x", vector.x);
            info.AddValue("y", vector.y);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // The cast unboxes a copy, and returning it hands the restored value back to the
            // formatter.
            Vector2 vector = (Vector2)obj;
            vector.x = info.GetSingle("x");
            vector.y = info.GetSingle("y");
            return vector;
        }
    }
}
