// Stand-in for the Dialogue System's CharacterInfo: who takes part in a line.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// A participant of a line: the actor's name and the transform that plays it.
    /// </summary>
    public class CharacterInfo
    {
        public string Name;
        public Transform transform;

        public CharacterInfo(string name, Transform transform)
        {
            Name = name;
            this.transform = transform;
        }
    }
}
