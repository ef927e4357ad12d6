// Stand-in for the Dialogue System's quest record: a named quest and its starting Lua fields.
using System;
using System.Collections.Generic;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// A quest of the database. Its fields (such as State, Description, Track) become
    /// Quest[name][field] when the database loads.
    /// </summary>
    [Serializable]
    public class Quest
    {
        public string name;
        public List<Field> fields = new List<Field>();
    }
}
