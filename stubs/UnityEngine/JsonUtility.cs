// Stand-in for the Unity engine's JsonUtility: fills serialized fields from JSON by name.
using System;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonFields.Populate(objectToOverwrite, Parse(json));
            (objectToOverwrite as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static JsonElement Parse(string json)
        {
            using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            return doc.RootElement.Clone();
        }
    }
}
