// Stand-in for the Dialogue System's Actor record: a named character and its starting Lua fields.
using System;
using System.Collections.Generic;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// A character of the database. Its fields become Actor[name][field] when the database loads.
    /// </summary>
    [Serializable]
    public class Actor
    {
        public string name;
        public List<Field> fields = new List<Field>();
    }
}
