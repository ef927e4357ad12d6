/*
 * Gives a quest's reward through the quest log window under the player's UI, then refreshes the
 * tracker for that title; Start flags every instance as deprecated with an error.
 */
using UnityEngine;
using Beldavik.UI;

public class GiveQuestRewardToPlayer : MonoBehaviour
{
    void Start()
    {
        Debug.LogError("GiveQuestRewardToPlayer script is deprecated. Please use the GiveQuestRewardToPlayer command in the dialogue entry.", gameObject);
    }
	
    public void GiveReward(string questTitle)
    {
        var controller = PlayerController.GetInstance();
        var questLogWindow = controller.UI.GetComponentInChildren<QuestLogWindow>();
        questLogWindow.GiveReward(questTitle);
        UIInterface.Instance.QuestTracker.UpdateTracker(questTitle);
    }
}
