/*
 * Sequencer command that sets the dialogue response-menu timeout from its first parameter, then
 * finishes at once.
 */
using WellFired;
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Sequencer command: SetTimeout(timeout)
	/// </summary>
	public class SequencerCommandSetTimeout : SequencerCommand
	{

		public void Start()
		{
			// If the parameter is absent, the default 0 is used; no range check is applied before
			// the value is stored.
			float timeout = GetParameterAsFloat(0, 0f);
			if (DialogueDebug.LogInfo) Debug.Log(string.Format("{0}: Sequencer: SetTimeout({1})", new object[] { DialogueDebug.Prefix, timeout }));
			// When the display settings or their input settings are missing, the value is only
			// logged and not stored.
			if (DialogueManager.DisplaySettings != null && DialogueManager.DisplaySettings.inputSettings != null)
            {
				DialogueManager.DisplaySettings.inputSettings.responseTimeout = timeout;
            }
			Stop();
		}

	}
}
