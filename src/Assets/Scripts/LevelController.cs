/*
 * Counts the numbered main and Christmas level files once at startup, by probing Resources until a
 * load fails, and keeps the level titles; after that it serves whichever level UserData selects.
 * The object survives scene loads, and each query reads UserData afresh, so the intro flag, the
 * map choice and the selected level decide the result at call time.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.VO;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Reads the level data in Resources/Levels: "tutorial", "levelN" and "christmas-levelN" (N is
    /// the 0-based level + 1) and the level titles.
    /// </summary>
    public class LevelController : MonoBehaviour
    {
        private const string LevelsPath = "Levels/";

        private int _totalChristmasLevels;
        private List<LevelTitleVO> _levelTitles;

        public int TotalLevels { get; private set; }

        private void Awake()
        {
            DontDestroyOnLoad(this);

            // Probing stops at the first missing number, so a gap hides every later level: with
            // level1 to level3 and level5 present, TotalLevels is 3.
            while (Resources.Load<TextAsset>(LevelsPath + "level" + (TotalLevels + 1)) != null)
            {
                TotalLevels++;
            }

            while (Resources.Load<TextAsset>(LevelsPath + "christmas-level" + (_totalChristmasLevels + 1)) != null)
            {
                _totalChristmasLevels++;
            }

            _levelTitles = JsonConvert.DeserializeObject<List<LevelTitleVO>>(
                Resources.Load<TextAsset>(LevelsPath + "titles").text);
        }

        public bool IsLastLevel
        {
            get
            {
                UserData userData = FindObjectOfType<UserData>();
                if (userData.IsChristmasMap)
                {
                    // The 0-based selection is last once it reaches the count minus one: with 10
                    // Christmas levels, level 9 is the last.
                    return userData.SelectedChristmasLevel >= _totalChristmasLevels - 1;
                }

                return userData.SelectedLevel >= TotalLevels - 1;
            }
        }

        /// <summary>
        /// Parsed anew on each call, because the board changes the tiles it is given.
        /// </summary>
        public LevelVO GetCurrentLevel()
        {
            UserData userData = FindObjectOfType<UserData>();
            string name;
            // The intro flag wins over the map choice, so the tutorial loads until the intro is
            // passed, whatever map is selected.
            if (userData.IsIntroLevelPassed == 0)
            {
                name = "tutorial";
            }
            else if (userData.IsChristmasMap)
            {
                name = "christmas-level" + (userData.SelectedChristmasLevel + 1);
            }
            else
            {
                name = "level" + (userData.SelectedLevel + 1);
            }

            return JsonConvert.DeserializeObject<LevelVO>(Resources.Load<TextAsset>(LevelsPath + name).text);
        }

        /// <summary>
        /// The selected main level's title, or null when it has none.
        /// </summary>
        public string GetLevelTitle()
        {
            UserData userData = FindObjectOfType<UserData>();
            if (userData.IsChristmasMap)
            {
                return null;
            }

            // Titles are matched by 0-based level number, and Find returns the first match, so a
            // duplicate number yields the earlier entry.
            LevelTitleVO levelTitle = _levelTitles.Find(title => title.LevelNumber == userData.SelectedLevel);
            return levelTitle == null ? null : levelTitle.Title;
        }
    }
}
