/*
 * Console commands under the name game for quitting, system information, scene loading, saving and
 * loading games, and music and sound effect volume. Both volume commands clamp their input to the
 * 0 to 1 range and record the result in global save state.
 */
using UnityEngine;
using Beldavik;
using Beldavik.Saving;
using Beldavik.SceneManagement;
using Utility = Beldavik.Utility;
using DarkTonic.MasterAudio;

namespace Beldavik.Console
{
	public class StandardCommandModule : LuaCommandModule
	{
		/// <summary>
		/// Buses that setSFXVolume sets to one shared volume.
		/// </summary>
		private static string[] SFX_BUS_NAMES = new string[]
		{
			"SFX",
			"UI_SFX",
		};

		private const string PLAYLIST_CONTROLLER = "playlist_controller";

		public override string Name
		{
			get { return "game"; }
		}

		[LuaCommand("Closes the game application.")]
		public void exit()
		{
			Application.Quit();
		}

		[LuaCommand("Prints information about the system hardware.")]
		public void systemInfo()
		{
			DebugConsole.Log(LogLevel.Debug, Utility.PrintSystemInfo());
		}

		[LuaCommand("Loads a scene.")]
		public void loadScene(string sceneName)
		{
			SceneManager.LoadScene(sceneName);
		}

		[LuaCommand("Loads a scene and shows the loading screen.")]
		public void loadSceneAsync(string sceneName)
		{
			// The returned loading operation is not used here, unlike in fastTravel, which hooks
			// data preservation onto it.
			SceneManager.LoadSceneAsync(sceneName);
		}

		[LuaCommand("Saves the game under a name.")]
		public void save(string saveName)
		{
			SaveSystem.Save(saveName);
		}

		[LuaCommand("Loads the game saved under a name.")]
		public void load(string saveName)
		{
			// An unknown save name yields null, and then only an error is logged.
			SaveGame saveGame = SaveSystem.GetSaveGame(saveName);
			if (saveGame != null)
			{
				SaveGameLoader.Create(saveGame).Load();
			}
			else
			{
				DebugConsole.Log(LogLevel.Error, "No saved game named " + saveName);
			}
		}

		[LuaCommand("Sets music volume. Volume must be in the [0.0, 1.0] interval.")]
		public void setMusicVolume(float volume)
		{
			// Clamped first, so 1.5 becomes 1.0 and -0.2 becomes 0.0 before it is used and stored.
			volume = Mathf.Clamp01(volume);
			var plCtrl = PlaylistController.InstanceByName(PLAYLIST_CONTROLLER, false);
			if (plCtrl != null)
			{
				// Fades to the new volume over 0.2 seconds; the volume is stored only when the
				// playlist controller was found.
				plCtrl.FadeToVolume(volume, 0.2f);
				SaveSystem.GlobalState.Set("MusicVolume", volume);
			}
			else
			{
				DebugConsole.Log(LogLevel.Error, "Can't find playlist controller");
			}
		}

		[LuaCommand("Sets sound effects volume. Volume must be in the [0.0, 1.0] interval.")]
		public void setSFXVolume(float volume)
		{
			volume = Mathf.Clamp01(volume);
			foreach (var busName in SFX_BUS_NAMES)
				MasterAudio.SetBusVolumeByName(busName, volume);
			
			// Stored once after all buses are set, since there is no lookup here that can fail as
			// in setMusicVolume.
			SaveSystem.GlobalState.Set("SFXVolume", volume);
		}
	}
}
