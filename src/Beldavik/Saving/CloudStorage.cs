/*
 * Keeps boolean flags in a text file under the persistent data path, one key=value line per flag;
 * Flags loads and caches them on first use, and each SetBool rewrites the whole file.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// Flags kept with the player's account rather than with a save game, in a file under the
    /// persistent data path.
    /// </summary>
    public class CloudStorage
    {
        private const string FILE_NAME = "cloud.txt";

        private Dictionary<string, bool> m_flags;
        private string m_loadedFrom;

        private string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
        }

        public bool GetBool(string key, bool defaultValue)
        {
            return Flags.TryGetValue(key, out bool value) ? value : defaultValue;
        }

        public void SetBool(string key, bool value)
        {
            // Going through Flags loads m_flags first, so the loop below writes the file's
            // existing entries back along with this one.
            Flags[key] = value;
            var lines = new List<string>();
            foreach (KeyValuePair<string, bool> flag in m_flags)
            {
                lines.Add(flag.Key + "=" + flag.Value);
            }
            File.WriteAllLines(FilePath, lines);
        }

        private Dictionary<string, bool> Flags
        {
            get
            {
                // The cache belongs to the path it was read from; a different path discards it and
                // reads the file there afresh.
                if (m_flags == null || m_loadedFrom != FilePath)
                {
                    m_flags = new Dictionary<string, bool>();
                    m_loadedFrom = FilePath;
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split('=');
                            // bool.Parse reads back the True or False text that SetBool writes
                            // through bool's ToString.
                            m_flags[parts[0]] = bool.Parse(parts[1]);
                        }
                    }
                }
                return m_flags;
            }
        }
    }
}
