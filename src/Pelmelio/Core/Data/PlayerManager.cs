/*
 * Keeps the player's level progress in one PlayerData record, saved as JSON in a file under
 * Unity's persistent data path. On Awake the object is kept alive across scene loads and the file
 * is loaded. Loading builds a fresh record and copies the three level fields across only when the
 * file exists. If reading or parsing throws, the exception is logged, the file is deleted and a
 * blank record is loaded, so progress resets to zeros instead of failing. PlayLevel and
 * LevelCompleted change the record and rewrite the whole file each time.
 */
using System;
using System.IO;
using Pelmelio.Core.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Pelmelio.Core.Data
{
    [Serializable]
    public class PlayerManager : Singleton<PlayerManager>
    {
        #region Inner classes

        [Serializable]
        public class PlayerData
        {
            #region Public properties

            public int CurrentLevel;
            public int LastCompletedLevel;
            public int LastPlayedLevel;

            #endregion
        }

        #endregion

        #region Protected properties

        protected PlayerData data;

        /// <summary>
        /// Built once when the class is first used; saving, loading and deleting all go through
        /// this one path.
        /// </summary>
        protected static string FilePath = Application.persistentDataPath + "/playerData.dat";

        #endregion

        #region PlayerManager overrides

        public PlayerManager()
        {
        }

        // Use this for initialization
        public void Init()
        {
            DontDestroyOnLoad(this);
            SecureLoadData();
        }

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Negative levels are ignored and nothing is written.
        /// </summary>
        public void PlayLevel(int level)
        {
            if (IsValid(level))
            {
                Data.LastPlayedLevel = level;
                SaveData();
            }
        }

        public void LevelCompleted(int level)
        {
            if (IsValid(level))
            {
                // Replaying an earlier level keeps the best level: completing 3 after 7 leaves
                // LastCompletedLevel at 7 and CurrentLevel at 8, while LastPlayedLevel becomes 3.
                if (level > Data.LastCompletedLevel)
                {
                    Data.LastCompletedLevel = level;
                }
                Data.LastPlayedLevel = level;
                Data.CurrentLevel = (Data.LastCompletedLevel + 1);
                SaveData();
            }
        }

        public int NextLevel()
        {
            return Data.CurrentLevel + 1;
        }
        public void SaveData()
        {
            // Overwrites the whole file with the current record.
            File.WriteAllText(FilePath, JsonUtility.ToJson(data));
        }
        protected PlayerData LoadData()
        {
            // A new record is made first, so a missing file gives all three levels as 0.
            data = new PlayerData();
            if (File.Exists(FilePath))
            {
                var loadedData = JsonUtility.FromJson<PlayerData>(File.ReadAllText(FilePath));
                data.CurrentLevel = loadedData.CurrentLevel;
                data.LastPlayedLevel = loadedData.LastPlayedLevel;
                data.LastCompletedLevel = loadedData.LastCompletedLevel;
            }
            return data;
        }
        public void RemoveData()
        {
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }
        public void SecureLoadData()
        {
            try
            {
                LoadData();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                // Deleting first means the second LoadData finds no file and returns a blank
                // record.
                RemoveData();
                LoadData();
            }
        }
        /// <summary>
        /// Loads lazily on first access, so callers can read Data before Init has run.
        /// </summary>
        public PlayerData Data
        {
            get
            {
                if (data == null)
                {
                    SecureLoadData();
                }
                return data;
            }
        }

        public bool IsValid(int level)
        {
            return level >= 0;
        }
        #endregion
    }
}
