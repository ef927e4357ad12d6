using System.Collections.Generic;
using System.IO;
using Beldavik.SceneManagement;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// Where the game's state is kept: flags kept with the player's account, the appearance chosen
    /// for each class in this session, values handed to the next scene, settings, and the state of
    /// the game itself. That state is collected from the registered collectors, kept in memory
    /// between scenes or written to a save file, and restored into the collectors of each scene
    /// loaded afterwards.
    /// </summary>
    public static class SaveSystem
    {
        private const string SAVE_FILE_EXTENSION = ".sav";
        private const string GLOBAL_STATE_FILE_NAME = "global.dat";

        private static CloudStorage s_cloudStorage = new CloudStorage();
        private static SessionData s_session = new SessionData();
        private static DataStorage s_tempState = new DataStorage();
        private static DataStorage s_globalState;

        private static List<ISaveDataCollector> s_collectors = new List<ISaveDataCollector>();
        private static List<ISaveDataCollector> s_unrestoredCollectors = new List<ISaveDataCollector>();
        private static SaveState s_state = new SaveState();
        private static DataSerializer[] s_serializers;
        private static Restorer s_restorer;

        /// <summary>
        /// Flags kept with the player's account (unlocked classes, world-map keys).
        /// </summary>
        public static CloudStorage CloudStorage
        {
            get { return s_cloudStorage; }
        }

        public static SessionData Session
        {
            get { return s_session; }
        }

        /// <summary>
        /// Values handed from one scene to the next (the spawn location to arrive at); kept in
        /// memory only.
        /// </summary>
        public static DataStorage TempState
        {
            get { return s_tempState; }
        }

        /// <summary>
        /// Settings of the game (music and sound volumes), read from their file when first used and
        /// written to it with every save and when the game ends.
        /// </summary>
        public static DataStorage GlobalState
        {
            get
            {
                if (s_globalState == null)
                {
                    s_globalState = ReadFile(GLOBAL_STATE_FILE_NAME, (serializer, stream) => serializer.ReadStorage(stream)) ?? new DataStorage();
                }
                return s_globalState;
            }
        }

        /// <summary>
        /// The scene's runtime object manager, through which objects spawned during play go into
        /// the scene's collector.
        /// </summary>
        public static RuntimeObjectManager RuntimeObjectManager { get; private set; }

        #region Collectors

        /// <summary>
        /// A registered collector gives its state to every save, and is restored from the kept
        /// state once its scene has started and the player (if any) is fully initialized.
        /// </summary>
        public static void Register(ISaveDataCollector collector)
        {
            if (!s_collectors.Contains(collector))
            {
                s_collectors.Add(collector);
                s_unrestoredCollectors.Add(collector);
                if (s_restorer == null)
                {
                    GameObject go = new GameObject("SaveSystem");
                    Object.DontDestroyOnLoad(go);
                    s_restorer = go.AddComponent<Restorer>();
                }
            }
        }

        public static void Unregister(ISaveDataCollector collector)
        {
            s_collectors.Remove(collector);
            s_unrestoredCollectors.Remove(collector);
        }

        public static void Register(RuntimeObjectManager manager)
        {
            RuntimeObjectManager = manager;
        }

        public static void Unregister(RuntimeObjectManager manager)
        {
            if (RuntimeObjectManager == manager)
            {
                RuntimeObjectManager = null;
            }
        }

        #endregion

        #region Kept State

        /// <summary>
        /// Keeps the state of every registered collector, so the next scene starts from it.
        /// </summary>
        public static void PreserveData()
        {
            Collect(s_state, SavePass.Preserve);
        }

        /// <summary>
        /// Keeps the state of one scene's collector (a split scene about to be unloaded).
        /// </summary>
        public static void PreserveData(SceneDataCollector collector)
        {
            collector.Collect(s_state, SavePass.Preserve);
        }

        private static void Collect(SaveState saveState, SavePass savePass)
        {
            foreach (ISaveDataCollector collector in s_collectors.ToArray())
            {
                collector.Collect(saveState, savePass);
            }
            FastTravelDatabase.Save(saveState);
        }

        private static void RestoreNewCollectors()
        {
            ISaveDataCollector[] collectors = s_unrestoredCollectors.ToArray();
            s_unrestoredCollectors.Clear();

            FastTravelDatabase.Load(s_state);
            foreach (ISaveDataCollector collector in collectors)
            {
                collector.Restore(s_state);
            }
        }

        #endregion

        #region Save Games

        /// <summary>
        /// Writes the running game to the save file of that name: every registered collector's
        /// state in the Active pass, with the kept state of the scenes that are not loaded, after
        /// a header naming the scene to load it in. The settings are written too.
        /// </summary>
        public static SaveGame Save(string name)
        {
            SaveState saveState = new SaveState();
            saveState.fastTravelSaveData = s_state.fastTravelSaveData;
            foreach (KeyValuePair<string, SceneStorage> scene in s_state.sceneStorages)
            {
                saveState.sceneStorages.Add(scene.Key, scene.Value);
            }
            Collect(saveState, SavePass.Active);

            SaveGame saveGame = new SaveGame()
            {
                Name = name,
                SceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name,
                StreamingScene = StreamingPlayerSpawner.Exists
            };

            using (FileStream stream = File.Create(GetPath(name + SAVE_FILE_EXTENSION)))
            {
                Serializers[0].Write(stream, saveGame, saveState);
            }
            WriteGlobalState();
            return saveGame;
        }

        private static void WriteGlobalState()
        {
            DataStorage globalState = GlobalState;
            using (FileStream stream = File.Create(GetPath(GLOBAL_STATE_FILE_NAME)))
            {
                Serializers[0].Write(stream, globalState);
            }
        }

        /// <summary>
        /// The headers of all save files that can be read.
        /// </summary>
        public static List<SaveGame> GetSaveGames()
        {
            List<SaveGame> saveGames = new List<SaveGame>();
            foreach (string file in Directory.GetFiles(Application.persistentDataPath, "*" + SAVE_FILE_EXTENSION))
            {
                SaveGame saveGame = GetSaveGame(Path.GetFileNameWithoutExtension(file));
                if (saveGame != null)
                {
                    saveGames.Add(saveGame);
                }
            }
            return saveGames;
        }

        /// <summary>
        /// The header of the save of that name; null when there is none or it can't be read.
        /// </summary>
        public static SaveGame GetSaveGame(string name)
        {
            return ReadFile(name + SAVE_FILE_EXTENSION, (serializer, stream) => serializer.ReadHeader(stream));
        }

        /// <summary>
        /// Reads the save's state; it becomes the kept state, restored into the collectors of the
        /// scene loaded next (SaveGameLoader loads the save's scene). False when it can't be read.
        /// </summary>
        public static bool Load(SaveGame saveGame)
        {
            SaveState saveState = ReadFile(saveGame.Name + SAVE_FILE_EXTENSION, (serializer, stream) => serializer.ReadState(stream));
            if (saveState == null)
            {
                return false;
            }
            s_state = saveState;
            return true;
        }

        /// <summary>
        /// The first serializer writes; a file is read by the one whose format it starts with.
        /// </summary>
        private static DataSerializer[] Serializers
        {
            get
            {
                if (s_serializers == null)
                {
                    s_serializers = new DataSerializer[] { new ProtobufDataSerializer(), new StandardDataSerializer() };
                }
                return s_serializers;
            }
        }

        private static string GetPath(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }

        private static T ReadFile<T>(string fileName, System.Func<DataSerializer, Stream, T> read) where T : class
        {
            string path = GetPath(fileName);
            if (!File.Exists(path))
            {
                return null;
            }

            using (FileStream stream = File.OpenRead(path))
            {
                foreach (DataSerializer serializer in Serializers)
                {
                    stream.Position = 0;
                    T result = read(serializer, stream);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            Debug.LogError("Can't read " + path + ": it is not in a known format.");
            return null;
        }

        #endregion

        /// <summary>
        /// Restores the collectors registered since the last restore, once their scene has
        /// started and the player (if any) is fully initialized; writes the settings when the game ends.
        /// </summary>
        private class Restorer : MonoBehaviour
        {
            private void OnApplicationQuit()
            {
                WriteGlobalState();
            }

            private void Update()
            {
                PlayerController player = PlayerController.GetInstance();
                if (s_unrestoredCollectors.Count > 0 && (player == null || player.IsFullyInitialized))
                {
                    RestoreNewCollectors();
                }
            }
        }
    }
}
