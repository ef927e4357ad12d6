using WellFired;
using UnityEngine;
using DarkTonic.MasterAudio;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Sequencer command: PlaySoundWithLipSync(soundName, speaker)<para/>
	/// 
	/// - soundName: Name of sound to play from Master Audio.
	/// - speaker Transform with SalsaLipSyncBridge component.
	/// </summary>
	public class SequencerCommandMAPlaySoundWithLipSync : SequencerCommand
	{

		/// <summary>
		/// Sequencer command MAPlaySoundWithLipSync(soundName, speaker). It stays active until the
		/// sound finishes. Only an empty sound name ends it at once.
		/// </summary>
		public void Start()
		{
			string soundName = GetParameter(0);
			string speakerParameter = GetParameter(1);
			// Resolves the second parameter to a transform, which may be null.
			var speaker = GetSubject(speakerParameter);
			if (!string.IsNullOrEmpty(soundName))
            {
				if (DialogueDebug.LogInfo) Debug.Log(string.Format("{0}: Sequencer: MAPlaySoundWithLipSync({1})", new object[] { DialogueDebug.Prefix, soundName }));
				if (speaker != null)
                {
					// Placed at the speaker's position at full volume with a 0.2 second delay.
					var result = MasterAudio.PlaySound3DAtVector3(soundName, speaker.position, 1f, null, 0.2f, null);
					var salsaLipSyncBridge = speaker.GetComponent<SalsaLipSyncBridge>();
					// Lip sync follows the same variation that plays, so the mouth matches the
					// audio actually chosen. A speaker without the bridge only plays the sound.
					if (salsaLipSyncBridge != null)
					{
						salsaLipSyncBridge.Play(result.ActingVariation);
					}
					result.ActingVariation.SoundFinished += () => { Stop(); };
				}
                else
                {
					// With no speaker the sound still plays, at world origin, and the command
					// still waits for it.
					var result = MasterAudio.PlaySound3DAtVector3(soundName, Vector3.zero, 1f, null, 0.2f, null);
					result.ActingVariation.SoundFinished += () => { Stop(); };
					Debug.LogError("Play sound with lip sync has no speaker");
                }
			}
            else
            {
				if (DialogueDebug.LogWarnings) Debug.LogWarning(string.Format("{0}: Sequencer: MAPlaySoundWithLipSync() sound name is an empty string", new object[] { DialogueDebug.Prefix }));
				Stop();
			}
		}

	}
}
