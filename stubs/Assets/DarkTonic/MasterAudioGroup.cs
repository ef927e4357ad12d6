// Stand-in for Master Audio's sound group (DarkTonic): a named group whose child variations are its voices.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// Stand-in API: a sound group, named after its GameObject. Each child SoundGroupVariation plays one
    /// sound at a time.
    /// </summary>
    public class MasterAudioGroup : MonoBehaviour
    {
        /// <summary>
        /// The bus the group is routed to; empty for none.
        /// </summary>
        public string busName;
        public float groupVolume = 1f;

        /// <summary>
        /// A random variation that is not playing (only the named one, if a name is given), or null.
        /// </summary>
        internal SoundGroupVariation FreeVariation(string variationName)
        {
            List<SoundGroupVariation> free = new List<SoundGroupVariation>();
            foreach (SoundGroupVariation variation in GetComponentsInChildren<SoundGroupVariation>())
            {
                if (!variation.IsBusy && (variationName == null || variation.name == variationName))
                {
                    free.Add(variation);
                }
            }
            return free.Count == 0 ? null : free[Random.Range(0, free.Count)];
        }
    }
}
