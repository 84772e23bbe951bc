// Stand-in for the platform's saved-games (cloud save) service that LsGPGS backs up to: each named
// save is a file of bytes under Application.persistentDataPath (N5_DATA_DIR)/SavedGames.
using System;
using System.IO;

namespace SavedGames
{
    public static class SavedGameStore
    {
        static string Folder => Path.Combine(UnityEngine.Application.persistentDataPath, "SavedGames");

        /// <summary>Answers the bytes of the named save, or null when there is none.</summary>
        public static void Open(string name, Action<byte[]> callback)
        {
            string path = Path.Combine(Folder, name);
            callback(File.Exists(path) ? File.ReadAllBytes(path) : null);
        }

        /// <summary>Replaces the named save with data and answers true.</summary>
        public static void Commit(string name, byte[] data, Action<bool> callback)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(Path.Combine(Folder, name), data);
            callback(true);
        }
    }
}
