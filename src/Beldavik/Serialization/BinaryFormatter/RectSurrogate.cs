/*
 * Lets the BinaryFormatter store a Rect as x, y, width and height floats and rebuild it from them.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Beldavik.Serialization.BinaryFormatter
{
    public class RectSurrogate : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            Rect rect = (Rect)obj;
            info.AddValue("x", rect.x);
            info.AddValue("y", rect.y);
            // Width and height are stored under the short keys w and h, which SetObjectData reads
            // back. Both methods must use the same keys, or data written with the other keys
            // cannot be read.
            info.AddValue("w", rect.width);
            info.AddValue("h", rect.height);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            Rect rect = (Rect)obj;
            rect.x = info.GetSingle("x");
            rect.y = info.GetSingle("y");
            rect.width = info.GetSingle("w");
            rect.height = info.GetSingle("h");
            return rect;
        }
    }
}
