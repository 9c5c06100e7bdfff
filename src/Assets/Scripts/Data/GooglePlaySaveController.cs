using System;
using System.Collections;
using Assets.Scripts.Game.VO;
using Newtonsoft.Json;
using SA.Common.Pattern;
using UnityEngine;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// Loads Google Play snapshots and keeps the highest normal and holiday level across them.
    /// Saves game data as a single snapshot with a screenshot.
    /// </summary>
    public class GooglePlaySaveController : MonoBehaviour
    {
        public Action<GameDataVO> GameSaveLoadedAction, GameSaveConflictLoadedAction;

        private static string LastUnlockLevelString = "LastUnlockLevel";

        /// <summary>
        /// Load this instance.
        /// </summary>
        public void Load()
        {
            // The conflict handler stays attached after loading, so later conflicts still reach
            // it. Only the loaded handler detaches itself.
            GooglePlaySavedGamesManager.ActionConflict += ActionConflict;
            GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += ActionAvailableGameSavesLoaded;
            //Start Load process
            Singleton<GooglePlaySavedGamesManager>.Instance.LoadAvailableSavedGames();



        }

        /// <summary>
        /// Actions the action conflict.
        /// </summary>
        /// <param name="result">Result.</param>
        void ActionConflict(GP_SnapshotConflict result)
        {
           
            Debug.Log("Conflict Detected: ");
            GP_Snapshot local = result.Snapshot;
            GP_Snapshot remote = result.ConflictingSnapshot;
            #region Common Conflict Resolution Stratigies

            #region Most Recent

            GP_Snapshot mostRecentSnapshot = local;
			// On equal timestamps the local snapshot wins.
			if(local.meta.LastModifiedTimestamp < remote.meta.LastModifiedTimestamp) {
                mostRecentSnapshot = remote;
            }
			// Resolution keeps one whole snapshot. The merged levels below go only to listeners.
			result.Resolve(mostRecentSnapshot);

            #endregion


            #region Merge

            //This conflit resolutions strategy is the best, 
            //as it allos us to combine all the diveces progress into single save file

            // As in the load path, a description under three characters is a bare level number.
            GameDataVO localSave = local.meta.Description.Length < 3 ? new GameDataVO { LastUnlockedLevel = int.Parse(local.meta.Description) } : JsonConvert.DeserializeObject<GameDataVO>(local.meta.Description);
            GameDataVO remoteSave = remote.meta.Description.Length < 3 ? new GameDataVO { LastUnlockedLevel = int.Parse(remote.meta.Description) } : JsonConvert.DeserializeObject<GameDataVO>(remote.meta.Description);

            // Each field takes its maximum on its own, so local 12/3 and remote 9/5 give 12/5.
            // Remote's other fields are kept.
            if (localSave.LastUnlockedLevel >= remoteSave.LastUnlockedLevel)
                remoteSave.LastUnlockedLevel = localSave.LastUnlockedLevel;

            if (localSave.LastUnlockedChristmasLevel >= remoteSave.LastUnlockedChristmasLevel)
                remoteSave.LastUnlockedChristmasLevel = localSave.LastUnlockedChristmasLevel;

            #endregion

            #endregion

            if (GameSaveConflictLoadedAction != null)
                GameSaveConflictLoadedAction(remoteSave);

        }

        /// <summary>
        /// Actions the available game saves loaded.
        /// </summary>
        /// <param name="res">Res.</param>
        void ActionAvailableGameSavesLoaded(GooglePlayResult res) {
            // Detaches first, so one load request delivers at most once.
            GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= ActionAvailableGameSavesLoaded;
            GameDataVO snapshotSave = new GameDataVO();
            // Starts at default values, so with no saves listeners get a default GameDataVO.
            GameDataVO mergedSave = new GameDataVO();

            if (res.IsSucceeded) {

                foreach (GP_SnapshotMeta meta in Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves)
                {
                    Debug.Log("Cloud data with key:  " + meta.Description + " Loaded");
                    // A description under three characters is a bare level number, such as "42".
                    // int.Parse throws if it is not numeric.
                    if (meta.Description.Length < 3)
                    {
                        snapshotSave = new GameDataVO();
                        snapshotSave.LastUnlockedLevel = int.Parse(meta.Description);

                    }
                    else
                    {
                        snapshotSave = JsonConvert.DeserializeObject<GameDataVO>(meta.Description);

                    }
                        

                    if (snapshotSave.LastUnlockedLevel >= mergedSave.LastUnlockedLevel)
                        mergedSave.LastUnlockedLevel = snapshotSave.LastUnlockedLevel;

                    if (snapshotSave.LastUnlockedChristmasLevel >= mergedSave.LastUnlockedChristmasLevel)
                        mergedSave.LastUnlockedChristmasLevel = snapshotSave.LastUnlockedChristmasLevel;
                }
                // Listeners run only on success. A failed load is just logged.
                if(GameSaveLoadedAction!=null)
                    GameSaveLoadedAction(mergedSave);
            } else {
                Debug.Log("Available Game Saves Load failed");
            }
        }

        /// <summary>
        /// Creates the new snapshot.
        /// </summary>
        /// <param name="gameData">Game data.</param>
        public void CreateNewSnapshot(GameDataVO gameData)
        {

            // Serialized now, so changes to gameData after this call do not reach the saved text.
            StartCoroutine(MakeScreenshotAndSaveGameData(JsonConvert.SerializeObject(gameData)));

        }

        /// <summary>
        /// Makes the screenshot and save game data.
        /// </summary>
        /// <returns>The screenshot and save game data.</returns>
        /// <param name="lastUnlockLevel">Last unlock level.</param>
        IEnumerator MakeScreenshotAndSaveGameData(string lastUnlockLevel)
        {
            // ReadPixels must run after the frame has rendered, so this waits for the end of the
            // frame.
            yield return new WaitForEndOfFrame();
            //Creating Texture to cache

            int width = Screen.width;
            int height = Screen.height;

            // Full screen size, RGB24, no mipmaps.
            Texture2D screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);

            screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);

            // Apply commits the read pixels to the texture.
            screenshot.Apply();

            //Getting played time to track saves
            long totalPlayedTime = (long) Time.realtimeSinceStartup;
            // Every save uses this same name.
            string currentSaveName = "Roofbot";

            string description = lastUnlockLevel;

            //Creating Snapshot with given data: Save name, description and screenhot
            GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
            // The JSON string is passed both as the description and as the data.
            Singleton<GooglePlaySavedGamesManager>.Instance.CreateNewSnapshot(currentSaveName, description, screenshot, description, totalPlayedTime);
            // Textures hold native memory that garbage collection does not reclaim, so it is
            // destroyed explicitly.
            Destroy(screenshot);
        }

        /// <summary>
        /// Actions the game save result.
        /// </summary>
        /// <param name="result">Result.</param>
        void ActionGameSaveResult(GP_SpanshotLoadResult result)
        {
            // Detaches before acting, so one save handles one result.
            GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
            Debug.Log("ActionGameSaveResult: " + result.Message);
            if (result.IsSucceeded)
            {
                SA_StatusBar.text = "Games Saved: " + result.Snapshot.meta.Title;
                // After a successful save, every snapshot with another title is deleted.
                RemoveAllSnapsotExceptLast(result.Snapshot.meta.Title);
            }
            else
            {
                SA_StatusBar.text = "Games Save Failed";

            }

        }

        /// <summary>
        /// Removes all snapsot except last.
        /// </summary>
        /// <param name="snapshotName">Snapshot name.</param>
        private void RemoveAllSnapsotExceptLast(string snapshotName)
        {
            foreach (GP_SnapshotMeta meta in Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves)
            {
                // Matches by title, so snapshots sharing the saved title are kept.
                if (!snapshotName.Equals(meta.Title)) {
                    Remove(meta.Title);
                }
            }
        }

        /// <summary>
        /// Removes the snapshot with current name.
        /// </summary>
        /// <param name="snapshotName">Snapshot name.</param>
        public void Remove(string snapshotName)
        {
            // Each delete adds the handler once and the handler removes itself once, so the counts
            // stay balanced.
            GooglePlaySavedGamesManager.ActionGameSaveRemoved += ActionGameSaveRemoved;
            Singleton<GooglePlaySavedGamesManager>.Instance.DeleteSpanshotByName(snapshotName);
        }

        /// <summary>
        /// Actions the game save removed.
        /// </summary>
        /// <param name="result">Result.</param>
        void ActionGameSaveRemoved(GP_DeleteSnapshotResult result)
        {
            GooglePlaySavedGamesManager.ActionGameSaveRemoved -= ActionGameSaveRemoved;
        }
    }
}
