/*
 * Lets the BinaryFormatter store a Vector3 as three named floats, x, y and z, and rebuild it on
 * read. The two methods must use the same keys.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Beldavik.Serialization.BinaryFormatter
{
    public class Vector3Surrogate : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            Vector3 vector = (Vector3)obj;
            info.AddValue("x", vector.x);
            info.AddValue("y", vector.y);
            info.AddValue("z", vector.z);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // Changes apply to the unboxed copy, which is returned for the formatter to use.
            Vector3 vector = (Vector3)obj;
            vector.x = info.GetSingle("x");
            vector.y = info.GetSingle("y");
            vector.z = info.GetSingle("z");
            return vector;
        }
    }
}
