/*
 * Sequencer command that plays a Master Audio sound at the speaker's position and, if the speaker
 * has a SalsaLipSyncBridge, drives lip sync from the variation that plays. It keeps running until
 * that variation's SoundFinished event calls Stop. It stops at once when no sound plays or the
 * name is empty.
 */
using WellFired;
using UnityEngine;
using DarkTonic.MasterAudio;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Sequencer command: Speak(soundName, speaker)<para/>
	/// 
	/// - soundName: Name of sound to play from Master Audio.
	/// - speaker: Transform with SalsaLipSyncBridge component.
	/// </summary>
	public class SequencerCommandSpeak : SequencerCommand
	{

		public void Start()
		{
			string soundName = GetParameter(0);
			// The subject is resolved from the literal "speaker" keyword, so a second parameter is
			// never read.
			var speaker = GetSubject("speaker");
			if (!string.IsNullOrEmpty(soundName))
			{
				if (DialogueDebug.LogInfo) Debug.Log(string.Format("{0}: Sequencer: Speak({1})", new object[] { DialogueDebug.Prefix, soundName }));
				if (speaker != null)
                {
					var result = MasterAudio.PlaySound3DAtVector3(soundName, speaker.position, 1f, null, 0.2f, null);
                    // A null result means there is no variation to wait on, so the command must
                    // stop here or the sequence would never end.
                    if (result != null)
                    {
						var salsaLipSyncBridge = speaker.GetComponent<SalsaLipSyncBridge>();
						// A speaker without the bridge only plays the sound.
						if (salsaLipSyncBridge != null)
						{
							salsaLipSyncBridge.Play(result.ActingVariation);
						}
						result.ActingVariation.SoundFinished += () => { Stop(); };
					}
                    else
                    {
						Stop();
                    }
				}
                else
                {
					// With no speaker, the sound still plays at the world origin. The warning
					// below is logged whatever the debug level is.
					var result = MasterAudio.PlaySound3DAtVector3(soundName, Vector3.zero, 1f, null, 0.2f, null);
					if (result != null)
					{
						result.ActingVariation.SoundFinished += () => { Stop(); };
					}
					else
					{
						Stop();
					}
					Debug.LogWarning(string.Format("{0}: Sequencer: Speak() has no speaker", new object[] { DialogueDebug.Prefix }));
				}
			}
			else
			{
				if (DialogueDebug.LogWarnings) Debug.LogWarning(string.Format("{0}: Sequencer: Speak() sound name is an empty string", new object[] { DialogueDebug.Prefix }));
				Stop();
			}
		}

	}
}
