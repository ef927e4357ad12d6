using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace Beldavik.UI
{
    /// <summary>
    /// The quest log window of the player's UI. It hands out a quest's reward, as read from the
    /// dialogue data's quest fields RewardGold and RewardXP, and closes the quest as a success.
    /// </summary>
    public class QuestLogWindow : MonoBehaviour
    {
        public void GiveReward(string questTitle)
        {
            PlayerController player = PlayerController.GetInstance();
            player.Inventory.AddGold(DialogueLua.GetQuestField(questTitle, "RewardGold").AsInt);
            player.Character.GainXP(DialogueLua.GetQuestField(questTitle, "RewardXP").AsInt);
            QuestLog.SetQuestState(questTitle, "success");
        }
    }
}
