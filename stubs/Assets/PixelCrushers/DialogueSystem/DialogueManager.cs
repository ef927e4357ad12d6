// Stand-in for the Dialogue System's Dialogue Manager: plays the database's conversations and barks.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// The one Dialogue Manager, kept across scenes. On Awake it starts a new Lua environment with
    /// the database's actor and quest fields. A conversation plays its lines in order through the dialogue
    /// UI; a bark plays the conversation's next line on the speaker's bark UI. Each line runs its
    /// script, then its sequence, and lasts until the sequence ends and the text has been read.
    /// OnConversationStart/End(actor) go to both participants and this object, then UpdateTracker
    /// to every active object, as the conversation may have changed quests; OnBarkEnd(listener)
    /// to both participants of a bark.
    /// </summary>
    public class DialogueManager : MonoBehaviour
    {
        // Chosen plainly: a line lasts at least 2 seconds, or one second per 30 characters.
        private const float MinSubtitleSeconds = 2f;
        private const float SubtitleCharsPerSecond = 30f;

        private static DialogueManager s_instance;

        public DialogueDatabase initialDatabase;
        public DisplaySettings displaySettings = new DisplaySettings();

        private bool m_isConversationActive;
        private readonly Dictionary<string, int> m_nextBarkEntry = new Dictionary<string, int>();

        public static DisplaySettings DisplaySettings
        {
            get { return s_instance != null ? s_instance.displaySettings : null; }
        }

        internal static void StartConversation(string title, Transform actor, Transform conversant)
        {
            Conversation conversation = FindConversation(title);
            if (conversation == null)
                return;
            if (s_instance.m_isConversationActive)
            {
                if (DialogueDebug.LogWarnings) Debug.LogWarning(string.Format("{0}: Another conversation is already active. Not starting '{1}'.", DialogueDebug.Prefix, title));
                return;
            }
            s_instance.StartCoroutine(s_instance.PlayConversation(conversation, actor, conversant));
        }

        internal static void Bark(string title, Transform speaker, Transform listener)
        {
            Conversation conversation = FindConversation(title);
            if (conversation == null || conversation.entries.Count == 0)
                return;
            int index;
            s_instance.m_nextBarkEntry.TryGetValue(title, out index);
            // Each bark takes the conversation's next entry in list order and wraps to the first
            // (with 3 entries: 0, 1, 2, 0) without checking conditions; the real Dialogue System
            // instead picks among the lines linked from the conversation's start entry whose
            // conditions hold, by the trigger's bark order.
            s_instance.m_nextBarkEntry[title] = (index + 1) % conversation.entries.Count;
            s_instance.StartCoroutine(s_instance.PlayBark(conversation.entries[index], speaker, listener));
        }

        public static void ShowAlert(string message)
        {
            if (DisplaySettings == null || DisplaySettings.dialogueUI == null)
            {
                if (DialogueDebug.LogWarnings) Debug.LogWarning(string.Format("{0}: No dialogue UI to show alert '{1}'", DialogueDebug.Prefix, message));
                return;
            }
            DisplaySettings.dialogueUI.ShowAlert(message);
        }

        private void Awake()
        {
            if (s_instance != null && s_instance != this)
            {
                Destroy(gameObject);
                return;
            }
            s_instance = this;
            DontDestroyOnLoad(gameObject);

            Lua.Reset();
            if (initialDatabase != null)
            {
                foreach (Actor actor in initialDatabase.actors)
                    foreach (Field field in actor.fields)
                        DialogueLua.SetField("Actor", actor.name, field.title, field.ToLuaValue());
                foreach (Quest quest in initialDatabase.quests)
                    foreach (Field field in quest.fields)
                        DialogueLua.SetField("Quest", quest.name, field.title, field.ToLuaValue());
            }
        }

        private void OnDestroy()
        {
            if (s_instance == this)
                s_instance = null;
        }

        private static Conversation FindConversation(string title)
        {
            if (s_instance == null)
            {
                if (DialogueDebug.LogWarnings) Debug.LogWarning(string.Format("{0}: No Dialogue Manager to play '{1}'", DialogueDebug.Prefix, title));
                return null;
            }
            Conversation conversation = s_instance.initialDatabase != null ? s_instance.initialDatabase.GetConversation(title) : null;
            if (conversation == null && DialogueDebug.LogWarnings)
                Debug.LogWarning(string.Format("{0}: Conversation '{1}' not found in database", DialogueDebug.Prefix, title));
            return conversation;
        }

        private IEnumerator PlayConversation(Conversation conversation, Transform actor, Transform conversant)
        {
            m_isConversationActive = true;
            Send("OnConversationStart", actor, actor, conversant, transform);
            UnityUIDialogueUI ui = displaySettings.dialogueUI;
            Sequencer sequencer = gameObject.AddComponent<Sequencer>();
            // Entries play strictly in list order, with no conditions, links or response menus;
            // the real Dialogue System follows each entry's links, checks their conditions and can
            // show the player a menu of responses.
            foreach (DialogueEntry entry in conversation.entries)
            {
                bool byActor = entry.actor == conversation.actor;
                Transform speaker = byActor ? actor : conversant;
                Transform listener = byActor ? conversant : actor;
                if (!string.IsNullOrEmpty(entry.script))
                    Lua.Run(entry.script);
                if (ui != null)
                    ui.ShowSubtitle(new Subtitle(new CharacterInfo(entry.actor, speaker), new FormattedText(entry.text)));
                sequencer.PlaySequence(entry.sequence, speaker, listener);
                yield return WaitForLine(sequencer, entry.text);
            }
            Destroy(sequencer);
            if (ui != null)
                ui.Close();
            m_isConversationActive = false;
            Send("OnConversationEnd", actor, actor, conversant, transform);
            foreach (GameObject go in FindObjectsOfType<GameObject>())
                go.SendMessage("UpdateTracker", SendMessageOptions.DontRequireReceiver);
        }

        private IEnumerator PlayBark(DialogueEntry entry, Transform speaker, Transform listener)
        {
            if (!string.IsNullOrEmpty(entry.script))
                Lua.Run(entry.script);
            UnityUIBarkUI barkUI = speaker.GetComponentInChildren<UnityUIBarkUI>();
            if (barkUI != null)
                barkUI.Bark(new Subtitle(new CharacterInfo(entry.actor, speaker), new FormattedText(entry.text)));
            Sequencer sequencer = speaker.gameObject.AddComponent<Sequencer>();
            sequencer.PlaySequence(entry.sequence, speaker, listener);
            yield return WaitForLine(sequencer, entry.text);
            Destroy(sequencer);
            Send("OnBarkEnd", listener, speaker, listener);
        }

        private static IEnumerator WaitForLine(Sequencer sequencer, string text)
        {
            float end = Time.time + Mathf.Max(MinSubtitleSeconds, (text ?? "").Length / SubtitleCharsPerSecond);
            while (sequencer.IsPlaying || Time.time < end)
                yield return null;
        }

        /// <summary>
        /// Sends a message with the given argument to each receiver's object, once per object.
        /// </summary>
        private static void Send(string message, Transform argument, params Transform[] receivers)
        {
            var sent = new HashSet<GameObject>();
            foreach (Transform receiver in receivers)
            {
                if (receiver != null && sent.Add(receiver.gameObject))
                    receiver.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
