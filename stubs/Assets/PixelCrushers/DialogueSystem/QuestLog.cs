// Stand-in for the Dialogue System's QuestLog: reads and sets the quests kept in Lua.
using System.Collections.Generic;
using MoonSharp.Interpreter;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// The quests of the Lua table Quest[name]: State ("unassigned", "active", "success",
    /// "failure"), Description, and Track (shown by the quest tracker).
    /// </summary>
    public static class QuestLog
    {
        /// <summary>
        /// The names of the active quests, sorted.
        /// </summary>
        public static string[] GetAllQuests()
        {
            var names = new List<string>();
            foreach (TablePair quest in DialogueLua.Table("Quest").Pairs)
            {
                if (DialogueLua.GetQuestField(quest.Key.String, "State").AsString == "active")
                    names.Add(quest.Key.String);
            }
            names.Sort();
            return names.ToArray();
        }

        public static bool IsQuestTrackingEnabled(string questName)
        {
            return DialogueLua.GetQuestField(questName, "Track").AsBool;
        }

        public static string GetQuestDescription(string questName)
        {
            return DialogueLua.GetQuestField(questName, "Description").AsString;
        }

        public static void SetQuestState(string questName, string state)
        {
            DialogueLua.SetField("Quest", questName, "State", state);
        }
    }
}
