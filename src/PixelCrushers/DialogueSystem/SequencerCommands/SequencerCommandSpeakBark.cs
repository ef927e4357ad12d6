/*
 * Sequencer command that plays a named Master Audio sound at the speaker's position, drives lip
 * sync through a SalsaLipSyncBridge when one is present, and waits for the sound to finish. When
 * the sound ends, it tells the BarkBridge on the speaker or its children that the bark has ended,
 * then calls Stop. Without a speaker, the sound plays at the origin and no bark-end notice is
 * sent. An empty name or a null play result stops the command at once.
 */
using WellFired;
using UnityEngine;
using DarkTonic.MasterAudio;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    /// <summary>
    /// Sequencer command: SpeakBark(soundName, speaker)<para/>
    /// 
    /// - soundName: Name of sound to play from Master Audio.
    /// - speaker: Transform with SalsaLipSyncBridge component.<para/>
    /// 
    /// This command is the same as <see cref="SequencerCommandSpeak"/>, but when the
    /// sound finishes it notifies the speaker's BarkBridge that the bark has ended.
    /// </summary>
    public class SequencerCommandSpeakBark : SequencerCommand
    {

        public void Start()
        {
            string soundName = GetParameter(0);
            // The speaker is resolved from the "speaker" keyword; the second parameter is not
            // read.
            var speaker = GetSubject("speaker");
            if (!string.IsNullOrEmpty(soundName))
            {
                if (DialogueDebug.LogInfo) Debug.Log(string.Format("{0}: Sequencer: SpeakBark({1})", new object[] { DialogueDebug.Prefix, soundName }));
                if (speaker != null)
                {
                    var result = MasterAudio.PlaySound3DAtVector3(soundName, speaker.position, 1f, null, 0.2f, null);
                    if (result != null)
                    {
                        var salsaLipSyncBridge = speaker.GetComponent<SalsaLipSyncBridge>();
                        // A speaker without the bridge only plays the sound.
                        if (salsaLipSyncBridge != null)
                        {
                            salsaLipSyncBridge.Play(result.ActingVariation);
                        }
                        // The handler captures speaker, so the BarkBridge lookup runs when the
                        // sound ends rather than when it starts.
                        result.ActingVariation.SoundFinished += () =>
                        {
                            // GetComponentInChildren checks the speaker's own object before its
                            // children, so the bridge may sit on either.
                            var barkBridge = speaker.GetComponentInChildren<BarkBridge>();
                            if (barkBridge != null)
                            {
                                barkBridge.OnBarkEnd();
                            }
                            else
                            {
                                if (DialogueDebug.LogWarnings) Debug.LogWarning(string.Format("{0}: Sequencer: SpeakBark() speaker has no BarkBridge component", new object[] { DialogueDebug.Prefix }));
                            }
                            // Stop runs even when no BarkBridge is found, so a missing bridge
                            // never leaves the sequence waiting.
                            Stop();
                        };
                    }
                    else
                    {
                        Stop();
                    }
                }
                else
                {
                    var result = MasterAudio.PlaySound3DAtVector3(soundName, Vector3.zero, 1f, null, 0.2f, null);
                    if (result != null)
                    {
                        result.ActingVariation.SoundFinished += () => { Stop(); };
                    }
                    else
                    {
                        Stop();
                    }
                    // Unlike in Speak, this warning respects DialogueDebug.LogWarnings.
                    if (DialogueDebug.LogWarnings) Debug.LogWarning(string.Format("{0}: Sequencer: SpeakBark() has no speaker", new object[] { DialogueDebug.Prefix }));
                }
            }
            else
            {
                if (DialogueDebug.LogWarnings) Debug.LogWarning(string.Format("{0}: Sequencer: SpeakBark() sound name is an empty string", new object[] { DialogueDebug.Prefix }));
                Stop();
            }
        }

    }
}
