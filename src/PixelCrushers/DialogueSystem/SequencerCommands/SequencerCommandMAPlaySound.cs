/*
 * Sequencer command that plays a named Master Audio sound and ends at once without waiting for
 * playback; an empty name only logs a warning.
 */
using WellFired;
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Sequencer command: MAPlaySound(soundName)
	/// </summary>
	public class SequencerCommandMAPlaySound : SequencerCommand
	{

		public void Start()
		{
			string soundName = GetParameter(0);
			if (!string.IsNullOrEmpty(soundName))
            {
				if (DialogueDebug.LogInfo) Debug.Log(string.Format("{0}: Sequencer: MAPlaySound({1})", new object[] { DialogueDebug.Prefix, soundName }));
				DarkTonic.MasterAudio.MasterAudio.PlaySound(soundName, 1f, null, 0f, null, false, false);
			}
            else
            {
				if (DialogueDebug.LogWarnings) Debug.LogWarning(string.Format("{0}: Sequencer: MAPlaySound() sound name is an empty string", new object[] { DialogueDebug.Prefix }));
			}
			// Stop is called on both branches right away, so the sequence does not wait for the
			// sound to finish.
			Stop();
		}

	}
}
