/*
 * Lets the BinaryFormatter store a Quaternion as its four float components x, y, z and w and
 * rebuild it from them. The components are copied as they are, without normalizing.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Beldavik.Serialization.BinaryFormatter
{
    public class QuaternionSurrogate : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            Quaternion quaternion = (Quaternion)obj;
            info.AddValue("x", quaternion.x);
            info.AddValue("y", quaternion.y);
            info.AddValue("z", quaternion.z);
            info.AddValue("w", quaternion.w);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // Fields are set on an unboxed copy, so the return value, not obj, carries the result.
            Quaternion quaternion = (Quaternion)obj;
            quaternion.x = info.GetSingle("x");
            quaternion.y = info.GetSingle("y");
            quaternion.z = info.GetSingle("z");
            quaternion.w = info.GetSingle("w");
            return quaternion;
        }
    }
}
