/*
 * Loads and saves game progress through iCloud key-value storage under one key, turning each
 * stored string into a GameDataVO and passing it to listeners through the two Action fields. Load
 * subscribes to both iCloud events and then requests the key. The data-received handler
 * unsubscribes itself on its first call, so a later request only reaches GameSaveLoadedAction if
 * Load runs again. External changes are merged field by field and passed to
 * GameSaveConflictLoadedAction. Save writes the whole object as JSON under the same key that Load
 * reads.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game.VO;
using Newtonsoft.Json;
using SA.Common.Pattern;
using UnityEngine;

namespace Assets.Scripts.Data
{
    public class ICloudSaveController : MonoBehaviour
    {
        public Action<GameDataVO> GameSaveLoadedAction,GameSaveConflictLoadedAction;

        private static string LastUnlockLevelString = "LastUnlockLevel";

        /// <summary>
        /// Load this instance.
        /// </summary>
        public void Load()
        {
			//Catch changes in cloud data
            iCloudManager.OnStoreDidChangeExternally += HandleOnStoreDidChangeExternally;
            iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceivedAction;


            //Request last unlocked level
            Singleton<iCloudManager>.Instance.requestDataForKey(LastUnlockLevelString);
        }

        /// <summary>
        /// Ons the cloud data received action.
        /// </summary>
        /// <param name="data">Data.</param>
        void OnCloudDataReceivedAction(iCloudData data)
        {
            iCloudManager.OnCloudDataReceivedAction -= OnCloudDataReceivedAction;
            GameDataVO saveData = new GameDataVO();
            // An empty reply still reaches listeners, as a default GameDataVO.
            if (!data.IsEmpty)
            {
                
                // A value under three characters is read as a bare level number, so "12" gives
                // LastUnlockedLevel 12 with every other field left at its default; anything longer
                // is parsed as JSON.
                if (data.stringValue.Length < 3)
                {
					saveData = new GameDataVO();
                    saveData.LastUnlockedLevel = int.Parse(data.stringValue);

                }
                else
                {
                    saveData = JsonConvert.DeserializeObject<GameDataVO>(data.stringValue);

                }
            }
            if(GameSaveLoadedAction!=null)
                GameSaveLoadedAction(saveData);
        }

        /// <summary>
        /// Handles the on store did change externally.
        /// </summary>
        /// <param name="changedData">Changed data.</param>
        void HandleOnStoreDidChangeExternally(List<iCloudData> changedData)
        {
            GameDataVO entryData = new GameDataVO();
            GameDataVO mergedData = new GameDataVO();
            // Each entry is decoded the same way as in OnCloudDataReceivedAction, and then each
            // level field keeps the highest value seen so far.
            foreach (iCloudData eachData in changedData)
            {
                Debug.Log("Cloud data with key:  " + eachData.key + " was changed");
                Debug.Log("Cloud data with key:  " + eachData.stringValue + " was changed");
                if (eachData.stringValue.Length < 3)
                {
                    entryData = new GameDataVO();
                    entryData.LastUnlockedLevel = int.Parse(eachData.stringValue);

                }
                else
                {
                    entryData = JsonConvert.DeserializeObject<GameDataVO>(eachData.stringValue);

                }

                // For example, entries "5" and a JSON value with level 3 and Christmas level 7
                // give a merged level of 5 and a Christmas level of 7.
                if (entryData.LastUnlockedLevel >= mergedData.LastUnlockedLevel)
                    mergedData.LastUnlockedLevel = entryData.LastUnlockedLevel;

                if (entryData.LastUnlockedChristmasLevel >= mergedData.LastUnlockedChristmasLevel)
                    mergedData.LastUnlockedChristmasLevel = entryData.LastUnlockedChristmasLevel;

            }

            if (GameSaveConflictLoadedAction != null)
                GameSaveConflictLoadedAction(mergedData);
        }

        public void Save(GameDataVO gameData)
        {

            Debug.Log(JsonConvert.SerializeObject(gameData));
            // Only the JSON form is ever written, so the short numeric form is only met when an
            // older value is read back.
            Singleton<iCloudManager>.Instance.setString(LastUnlockLevelString, JsonConvert.SerializeObject(gameData));

        }


    }
}
