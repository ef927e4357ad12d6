/*
 * Sequencer command that asks the player's gem item shop to increase its item tier, reaching the
 * shop through the PlayerController singleton, and logs a warning when either the player or its
 * shop is missing.
 */
using WellFired;
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    /// <summary>
    /// Sequencer command: IncreaseGemShopTier()
    /// </summary>
    public class SequencerCommandIncreaseGemShopTier : SequencerCommand
    {

        public void Start()
        {
            var player = PlayerController.GetInstance();
            if (player != null && player.GemItemShop != null)
            {
                player.GemItemShop.IncreaseItemTier();

                if (DialogueDebug.LogInfo) Debug.Log(string.Format("{0}: Sequencer: IncreaseGemShopTier()", new object[] { DialogueDebug.Prefix }));
            }
            else
            {
                if (DialogueDebug.LogWarnings) Debug.LogWarning(string.Format("{0}: Sequencer: IncreaseGemShopTier() global shop does not exist", new object[] { DialogueDebug.Prefix }));
            }
            // Stop runs after both branches, so the command finishes in the same frame it starts.
            Stop();
        }

    }

}
