// Stand-in for Master Audio's play result (DarkTonic): whether a sound played, and the variation playing it.
namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// What a PlaySound call did: SoundPlayed is false when every voice of the group was busy.
    /// </summary>
    public class PlaySoundResult
    {
        internal PlaySoundResult(SoundGroupVariation variation)
        {
            ActingVariation = variation;
        }

        public bool SoundPlayed
        {
            get { return ActingVariation != null; }
        }

        public SoundGroupVariation ActingVariation { get; private set; }
    }
}
