/*
 * Holds the game's single SaveData and writes it to a binary file under
 * Application.persistentDataPath. Awake loads the file, and if that fails, the first read of
 * CurrentSaveData tries again and falls back to a new default SaveData, marking the session as the
 * first. SaveData collects the current state from many controllers into that object, records the
 * time and writes the file. A failed read or write is logged, not thrown.
 */
using System;
using System.IO;

using UnityEngine;

using System.Runtime.Serialization.Formatters.Binary;

namespace com.RalleVel.RabbitsVsMutants
{
    public class PersistanceManager : GlobalSingleton<PersistanceManager>
    {
        /// <summary>
        /// The leading slash matters, because the name is appended directly to persistentDataPath.
        /// </summary>
        public const string FILENAME = "/savedata.gd";

        /// <summary>
        /// Current save data
        /// </summary>
        private SaveData _curentSaveData;

        /// <summary>
        /// Is first session
        /// </summary>
        private bool _isFirstSession;

        /// <summary>
        /// <see cref="_curentSaveData"/>
        /// </summary>
        public SaveData CurrentSaveData
        {
            get
            {
                // Every read goes through SetSaveData, so callers always receive an object, either
                // loaded or default.
                SetSaveData();
                return _curentSaveData;
            }
        }

        /// <summary>
        /// <see cref="_isFirstSession"/>
        /// </summary>
        public bool IsFirstSession
        {
            get
            {
                return _isFirstSession;
            }
        }

        /// <summary>
        /// Set the <see cref="_curentSaveData"/>
        /// </summary>
        private void SetSaveData()
        {
            if (_curentSaveData == null)
            {
                // If can't load from file set default values
                if (!Load())
                {
                    // This is the only place _isFirstSession becomes true: when the file is
                    // missing, unreadable or deserializes to null.
                    _isFirstSession = true;
                    _curentSaveData = new SaveData();
                }
            }
        }

        /// <summary>
        /// Load the save from a file
        /// </summary>
        private bool Load()
        {
            SaveData saveFile = null;

            string filePath = string.Format("{0}{1}", Application.persistentDataPath, FILENAME);
            // A missing file returns false without logging anything.
            if (File.Exists(filePath))
            {
                try
                {
                    var bf = new BinaryFormatter();
                    using (FileStream file = File.Open(filePath, FileMode.Open))
                    {
                        saveFile = (SaveData)bf.Deserialize(file);
                    }

                    if (saveFile == null)
                    {
                        _curentSaveData = null;
                        return false;
                    }

                    else
                    {
                        _curentSaveData = saveFile;
                        return true;
                    }
                }

                // Ignore Decoder error
                catch (Exception exception)
                {
                    // The data is left null, so the next CurrentSaveData read retries the load and
                    // then falls back to defaults.
                    Debug.LogError(exception.Message);
                    _curentSaveData = null;
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Save in a file
        /// </summary>
        private void Save()
        {
            try
            {
                var bf = new BinaryFormatter();
                // Serializing into memory first means a serialization error is thrown before
                // File.Open with FileMode.Create truncates the existing save.
                var ms = new MemoryStream();
                bf.Serialize(ms, CurrentSaveData);
                using (FileStream file = File.Open(string.Format("{0}{1}", Application.persistentDataPath, FILENAME), FileMode.Create, FileAccess.Write))
                {
                    // GetBuffer returns the whole internal buffer, which can be longer than the
                    // data written, so only ms.Length bytes are written.
                    byte[] content = ms.GetBuffer();
                    file.Write(content, 0, (int)ms.Length);
                }
            }

            // Ignore Decoder error
            catch (Exception exception)
            {
                Debug.LogError(exception.Message);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // The return value is ignored. A failure leaves the data null, and the first
            // CurrentSaveData read falls back as described.
            Load();
        }

        /// <summary>
        /// Save data
        /// </summary>
        public void SaveData()
        {
            // Records the save time as local-clock ticks.
            CurrentSaveData.LastUpdateTicks = DateTime.Now.Ticks;

            // Requires every controller read below to exist, because each one is accessed through
            // Instance.
            CurrentSaveData.PlayerLevel = Singleton<PlayerController>.Instance.Level;
            CurrentSaveData.Money = Singleton<PlayerController>.Instance.Money;
            CurrentSaveData.TotalTaps = Singleton<PlayerController>.Instance.TotalTaps;

            CurrentSaveData.TotalRabbitcorn = Singleton<RabbitcornController>.Instance.TotalRabbitcorn;

            CurrentSaveData.TotalResets = Singleton<ResetController>.Instance.TotalResets;

            int i = 0;
            // The array is rebuilt on every save, sized to the current count and filled in
            // enumeration order. Each entry stores the key's Key together with the value.
            CurrentSaveData.FriendsState = new SaveData.SaveFriendState[Singleton<FriendsController>.Instance.FriendsState.Count];
            foreach (var friendState in Singleton<FriendsController>.Instance.FriendsState)
            {
                CurrentSaveData.FriendsState[i] = new SaveData.SaveFriendState(friendState.Key.Key, friendState.Value);
                i++;
            }

            CurrentSaveData.CombatLevel = Singleton<CombatController>.Instance.CurrentLevel;
            // A wave equal to LEVEL_WAVES is stored one lower: with LEVEL_WAVES at 10, wave 10 is
            // saved as 9. Every other wave is saved unchanged.
            CurrentSaveData.CombatWave = Singleton<CombatController>.Instance.CurrentWave == CombatController.LEVEL_WAVES ?
                                         (byte)(Singleton<CombatController>.Instance.CurrentWave - 1) : Singleton<CombatController>.Instance.CurrentWave;
            CurrentSaveData.BestCombatLevel = Singleton<CombatController>.Instance.BestLevel;

            CurrentSaveData.NextMissionIndex = Singleton<MissionsController>.Instance.NextMissionIndex;
            CurrentSaveData.CurrentTutorialStep = Singleton<TutorialController>.Instance.CurrentTutorialStep;
            CurrentSaveData.CurrentStoryIndex = Singleton<StoryController>.Instance.CurrentStoryIndex;

            CurrentSaveData.IsMusicOn = GlobalSingleton<AudioController>.Instance.IsMusicOn;
            CurrentSaveData.IsSoundOn = GlobalSingleton<AudioController>.Instance.IsSoundOn;

            // The casts truncate the remaining times to whole numbers.
            CurrentSaveData.AutoTapDisabledTimeLeft = (int)Singleton<PowerUpsController>.Instance.AutoTapDisabledTimeLeft;
            CurrentSaveData.MoneyMultiplyDisabledTimeLeft = (int)Singleton<PowerUpsController>.Instance.MoneyMultiplyDisabledTimeLeft;

            Save();
        }
    }
}
