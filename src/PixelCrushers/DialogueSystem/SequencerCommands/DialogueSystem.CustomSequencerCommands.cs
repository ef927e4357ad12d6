/*
 * Two Dialogue System sequencer commands, LockPlayer() and UnlockPlayer(), that take control and
 * the player UI away from the player and give them back. Each acts once in Start and calls Stop()
 * right away, so the sequence never waits on it. If no player exists, the command only logs a
 * warning, and only when Dialogue System warnings are enabled.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using PixelCrushers.DialogueSystem.SequencerCommands;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    /// <summary>
    /// Sequence: LockPlayer()
    /// </summary>
    public class SequencerCommandLockPlayer : SequencerCommand
    {

        public void Start()
        {
            // global:: makes PlayerController resolve to the type in the root namespace rather
            // than to any type of that name under the enclosing namespaces.
            var player = global::PlayerController.GetInstance();
            if (player != null)
            {
                player.SetControllable(false);
                player.UI.SetActive(false);
            }
            else if (DialogueDebug.LogWarnings)
            {
                Debug.LogWarning(string.Format("{0}: Sequencer: Player wasn't found.", DialogueDebug.Prefix));
            }
            Stop();
        }
    }

    /// <summary>
    /// Sequence: UnlockPlayer()
    /// </summary>
    public class SequencerCommandUnlockPlayer : SequencerCommand
    {
        public void Start()
        {
            var player = global::PlayerController.GetInstance();
            if (player != null)
            {
                player.SetControllable(true);
                player.UI.SetActive(true);
            }
            else if (DialogueDebug.LogWarnings)
            {
                Debug.LogWarning(string.Format("{0}: Sequencer: Player wasn't found.", DialogueDebug.Prefix));
            }
            Stop();
        }
    }
}
