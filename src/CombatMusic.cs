/*
 * Switches Master Audio playlists when the player's combat controller reports combat starting or
 * ending: a random combat playlist on start, the exploration playlist on end. The handlers are
 * attached in Start and removed in OnDestroy. Start also applies the kept music and sound effects
 * volumes, as the console's game.setMusicVolume and game.setSFXVolume set them.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using Beldavik.Console;
using Beldavik.Saving;

public class CombatMusic : MonoBehaviour
{
	// Fields
	//****************************************************************************
	[SerializeField]
	private string[] m_combatPlaylistNames;

	[SerializeField]
	private string m_explorationPlaylistName;

	private PlayerCombatController combatController;

	// Methods
	//****************************************************************************
	private void Start()
	{
		StandardCommandModule settings = new StandardCommandModule();
		settings.setMusicVolume(SaveSystem.GlobalState.Get("MusicVolume", 1f));
		settings.setSFXVolume(SaveSystem.GlobalState.Get("SFXVolume", 1f));

		// A Player-tagged object must exist at Start; if it has no PlayerCombatController, the
		// music never changes.
		var playerObj = GameObject.FindGameObjectWithTag("Player");
		combatController = playerObj.GetComponent<PlayerCombatController>();
		if(combatController != null)
		{
			combatController.CombatStarted += HandleCombatStarted;
			combatController.CombatEnded += HandleCombatEnded;
		}
	}

	private void OnDestroy()
	{
		if(combatController != null)
		{
			combatController.CombatStarted -= HandleCombatStarted;
			combatController.CombatEnded -= HandleCombatEnded;
		}
	}

	private void HandleCombatStarted()
	{
		if (m_combatPlaylistNames.Length > 0)
		{
			// The int overload of Random.Range excludes its upper bound, so with three names the
			// index is 0, 1 or 2; with an empty array the current playlist keeps playing.
			int combatPlaylistIdx = Random.Range(0, m_combatPlaylistNames.Length);
			MasterAudio.ChangePlaylistByName(m_combatPlaylistNames[combatPlaylistIdx], true);
		}
	}

	private void HandleCombatEnded()
	{
		MasterAudio.ChangePlaylistByName(m_explorationPlaylistName, true);
	}
}
