// The player: it does the engine player's part. It builds each scene's objects in code (Scenes),
// runs frames, and turns typed commands into a phone's input. Commands, one a line on standard
// input: left, right, up, down (a swipe), back (the back key), click NAME (a button), tap N (level
// tile N on a map; tap christmas: the seasonal tile), wait SECONDS, quit. After each command it
// runs frames until the game is idle and prints one line: scene, level, the player's board
// coordinate, hints, the popups shown (the loading overlay with its title). Progress is kept in
// ./.playerdata.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Map;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
    public static class Program
    {
        // The game is idle once nothing has moved for this long; no command runs longer than the cap.
        private const float QuietSeconds = 2.5f;
        private const float CapSeconds = 30f;

        public static void Main()
        {
            Host.DataPath = Path.Combine(Directory.GetCurrentDirectory(), ".playerdata");
            Scenes.Register();
            Host.LoadScene("SplashScene");
            RunUntilIdle("start");
            Console.WriteLine(Status("start"));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line == "quit")
                {
                    break;
                }
                var error = Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                if (error != null)
                {
                    Console.WriteLine("[" + line + "] " + error);
                    continue;
                }
                RunUntilIdle(line);
                Console.WriteLine(Status(line));
            }
            Host.Quit();
        }

        // Gives one command's input to the game; returns what was wrong with it, or null.
        public static string Do(string[] words)
        {
            float seconds;
            switch (words.Length == 1 ? words[0] : words[0] + " _")
            {
                case "left":
                    Swipe(-1, 0);
                    return null;
                case "right":
                    Swipe(1, 0);
                    return null;
                case "up":
                    Swipe(0, 1);
                    return null;
                case "down":
                    Swipe(0, -1);
                    return null;
                case "back":
                    Host.PressKey(KeyCode.Escape);
                    return null;
                case "click _":
                    return Click(words[1]);
                case "tap _":
                    return Tap(words[1]);
                case "wait _":
                    if (!float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        return "not a number of seconds: " + words[1];
                    }
                    Host.Run(seconds);
                    return null;
            }
            return "unknown command (left, right, up, down, back, click NAME, tap N, wait SECONDS, quit)";
        }

        // A finger's drag across the screen over a few frames.
        private static void Swipe(int dx, int dy)
        {
            var from = new Vector2(Screen.width / 2f, Screen.height / 2f);
            var step = new Vector2(dx * 100, dy * 100);
            Host.SetTouches(new Touch { phase = TouchPhase.Began, position = from });
            Host.Frame();
            for (var i = 1; i <= 4; i++)
            {
                var phase = i < 4 ? TouchPhase.Moved : TouchPhase.Ended;
                Host.SetTouches(new Touch { phase = phase, position = new Vector2(from.x + step.x * i, from.y + step.y * i) });
                Host.Frame();
            }
        }

        // A popup or the loading overlay covers the screen: only the buttons on a shown popup are
        // within reach then.
        private static string Click(string name)
        {
            Scenes.Buttons.RemoveAll(b => b == null);
            Scenes.Popups.RemoveAll(p => p == null);
            var covered = Scenes.Popups.Exists(p => p.activeInHierarchy);
            foreach (var button in Scenes.Buttons)
            {
                if (button.name == name && button.gameObject.activeInHierarchy && button.interactable
                    && (!covered || OnShownPopup(button.transform)))
                {
                    button.onClick.Invoke();
                    return null;
                }
            }
            return "no active button " + name;
        }

        private static bool OnShownPopup(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                if (Scenes.Popups.Contains(t.gameObject) && t.gameObject.activeSelf) return true;
            }
            return false;
        }

        // A tap on a map tile: the pointer is over the tile for the frame the finger lifts.
        private static string Tap(string which)
        {
            var map = Object.FindObjectOfType<MapController>();
            if (map == null || map._tiles == null)
            {
                return "no map shown";
            }
            GameObject tile = null;
            int number;
            if (which == "christmas")
            {
                tile = map.ChristmasTile.gameObject;
            }
            else if (int.TryParse(which, out number) && number >= 1 && number <= map._tiles.Count
                     && map._tiles[number - 1].Obj.GetComponent<MapTileController>() != null)
            {
                tile = map._tiles[number - 1].Obj;
            }
            if (tile == null)
            {
                return "no level tile " + which;
            }
            Host.PointerTarget = tile;
            Host.MouseDown(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
            Host.Frame();
            Host.PointerTarget = null;
            return null;
        }

        // Runs frames until, for QuietSeconds on end, no scene has loaded or waits to load, no tween
        // that ends is running, the player is not walking and the loading overlay is hidden (or a
        // popup waits for the player). Given the command, it also prints its status line each time
        // the loading overlay comes up with a title.
        public static void RunUntilIdle(string command = null)
        {
            float quiet = 0, ran = 0;
            var title = "";
            while (quiet < QuietSeconds && ran < CapSeconds)
            {
                var scene = Host.ActiveScene;
                Host.Frame();
                ran += Time.unscaledDeltaTime;
                quiet = Busy() || scene != Host.ActiveScene ? 0 : quiet + Time.unscaledDeltaTime;
                if (command == null) continue;
                var popups = Object.FindObjectOfType<PopupManager>();
                var shown = popups != null && popups.LoadingScene.activeSelf ? popups.LoadingTitle.text : "";
                if (shown.Length > 0 && shown != title) Console.WriteLine(Status(command));
                title = shown;
            }
        }

        private static bool Busy()
        {
            var player = Object.FindObjectOfType<PlayerController>();
            var popups = Object.FindObjectOfType<PopupManager>();
            return Host.PendingScene != null || DOTween.TotalPlayingTweens() > 0
                || (player != null && player.IsPlayerInAction())
                || (popups != null && popups.LoadingScene.activeSelf && !popups.IsPopupShown());
        }

        public static string Status(string command)
        {
            var userData = Object.FindObjectOfType<UserData>();
            var level = "-";
            if (userData != null)
            {
                level = userData.IsIntroLevelPassed == 0 ? "intro"
                    : userData.IsChristmasMap ? "christmas " + (userData.SelectedChristmasLevel + 1)
                    : (userData.SelectedLevel + 1).ToString();
            }
            var at = "-";
            var player = Object.FindObjectOfType<PlayerController>();
            if (Host.ActiveScene == "GameScene" && player != null)
            {
                at = player.GetBoardCoordinates().X + "," + player.GetBoardCoordinates().Y;
            }
            Scenes.Popups.RemoveAll(p => p == null);
            var popups = Object.FindObjectOfType<PopupManager>();
            var shown = new List<string>();
            foreach (var popup in Scenes.Popups)
            {
                if (popup.activeInHierarchy) shown.Add(popup.name + (popups != null && popup == popups.LoadingScene ? "(" + popups.LoadingTitle.text + ")" : ""));
            }
            return "[" + command + "] scene=" + Host.ActiveScene + " level=" + level + " at=" + at
                + " hints=" + (userData != null ? userData.HintsAvailable.ToString() : "-")
                + " popup=" + (shown.Count > 0 ? string.Join(",", shown) : "-");
        }
    }
}
