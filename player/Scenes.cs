// The scenes, built in code as the engine would load them from scene files: only the objects and
// references that the scenes' scripts look up or bind. Art, sounds and materials are blank
// placeholders; popups start hidden; buttons get the handlers the scene would wire (the popups
// wire their own). Prefab templates are marked as assets.
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Map;
using Assets.Scripts.Game.VO;
using Assets.Scripts.UIControllers;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Store;
using Scripts.Game;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds each scene's object tree in code. Register hands the builders to Host by scene name.
    /// The builders share the Make, UI, MakeButton and Popup helpers, which also record every
    /// button and every hidden popup in the two lists below.
    /// </summary>
    public static class Scenes
    {
        // Every button and popup the builders made, for the player's `click` and its status line.
        public static readonly List<Button> Buttons = new List<Button>();
        /// <summary>
        /// Hidden fills this list, so it holds every popup root, including those made through
        /// Popup&lt;T&gt;. Nothing in this class clears either list, so objects from earlier builds
        /// stay listed after a later scene is built.
        /// </summary>
        public static readonly List<GameObject> Popups = new List<GameObject>();

        /// <summary>
        /// This only registers delegates: no object exists until Host runs a builder. The two map
        /// scenes share BuildMap and differ in the controller type, the level file they load and
        /// whether the map scrolls.
        /// </summary>
        public static void Register()
        {
            Host.RegisterScene("SplashScene", BuildSplash);
            Host.RegisterScene("IntroMovieScene", BuildIntroMovie);
            Host.RegisterScene("IntroScene", BuildIntro);
            Host.RegisterScene("MapScene", () => BuildMap<MapController>("map", true));
            Host.RegisterScene("ChristmasMapScene", () => BuildMap<ChristmasMapController>("christmas-map", false));
            Host.RegisterScene("GameScene", BuildGame);
        }

        // The splash, and the managers that every scene finds; they keep themselves across loads.
        private static void BuildSplash()
        {
            // The managers are made first and the PopupManager canvas is built before
            // SplashController. UserData keeps itself alive from its own Awake through
            // DontDestroyOnLoad.
            Make("UserData").AddComponent<UserData>();
            Make("LevelController").AddComponent<LevelController>();
            Make("WizzoController").AddComponent<WizzoController>();
            Make("StoreController").AddComponent<StoreController>();
            Make("AnalyticsController").AddComponent<AnalyticsController>();
            var heyzap = Make("HeyzapController").AddComponent<HeyzapController>();
            // These three are non-public fields, so they go through Set by reflection, as the
            // serialized scene values would.
            Set(heyzap, "_publisherId", "publisher-id");
            Set(heyzap, "_levelsPlayedBeforeShowAd", 3);
            Set(heyzap, "_attemptCountForAd", 3);
            Make("NativesController").AddComponent<NativesController>();
            var music = Make("AudioSourceController");
            music.AddComponent<AudioSource>().clip = new AudioClip();
            music.AddComponent<AudioSourceController>();
            Make("GesturesController").AddComponent<GesturesController>();
            BuildPopupManager();

            var splash = Make("SplashController").AddComponent<SplashController>();
            // The Splash object is a child of the controller's object, and its SkeletonAnimation
            // is assigned before the builder returns.
            splash.Splash = Make("Splash", splash.gameObject).AddComponent<SkeletonAnimation>();
        }

        private static void BuildPopupManager()
        {
            // One canvas holds the loading screen and three popups. All of them come from Hidden,
            // so they start inactive and are listed in Popups. Their buttons are made with a null
            // handler, so MakeButton attaches no listener to them.
            var canvas = UI("PopupManager", null);
            canvas.AddComponent<Canvas>();
            var manager = canvas.AddComponent<PopupManager>();
            manager.LoadingScene = Hidden("LoadingScene", canvas);
            // LoadingTitle is a child of LoadingScene, so it is hidden and shown along with it.
            manager.LoadingTitle = UI("LoadingTitle", manager.LoadingScene).AddComponent<Text>();
            manager.PremiumPopup = Hidden("PremiumPopup", canvas);
            manager.BuyPremiumButton = MakeButton("BuyPremiumButton", manager.PremiumPopup, null);
            manager.ClosePremiumButton = MakeButton("ClosePremiumButton", manager.PremiumPopup, null);
            manager.CrossPromoPopup = Hidden("CrossPromoPopup", canvas);
            manager.CrossPromoButton = MakeButton("CrossPromoButton", manager.CrossPromoPopup, null);
            manager.CloseCrossPromoButton = MakeButton("CloseCrossPromoButton", manager.CrossPromoPopup, null);
            manager.ChristmasPopup = Hidden("ChristmasPopup", canvas);
            manager.ChristmasPackButton = MakeButton("ChristmasPackButton", manager.ChristmasPopup, null);
            // The processing screen starts active, is not added to Popups and is not stored in any
            // PopupManager field.
            UI("ProcessingScreen", canvas).AddComponent<ProcessingScreenController>();
        }

        private static void BuildIntroMovie()
        {
            var video = Make("VideoController").AddComponent<VideoController>();
            // MediaPlayerCtrl sits on the same object as VideoController and is set directly on
            // its public field.
            video._mediaPlayerCtrl = video.gameObject.AddComponent<MediaPlayerCtrl>();
        }

        // Home: the play button and the cross-promotion sticker.
        private static void BuildIntro()
        {
            var canvas = UI("Canvas", null);
            var intro = canvas.AddComponent<IntroController>();
            intro.PlayButton = MakeButton("PlayButton", canvas, null);

            var sticker = UI("CrossPromo", canvas);
            var promo = sticker.AddComponent<CrossPromoController>();
            // UI added a RectTransform, so the sticker's transform is one and the cast succeeds.
            // An object from Make has a plain Transform and would make this cast throw.
            promo.buttonTransform = (RectTransform)sticker.transform;
            // The sticker waits below the screen's edge until it slides in.
            promo.buttonTransform.anchoredPosition = new Vector2(0, -200);
            promo.promoImage = UI("PromoImage", sticker).AddComponent<Image>();
            promo.promoOverlayImage = UI("PromoOverlayImage", sticker).AddComponent<Image>();
            // The sticker button is a child of the sticker and calls the promo's
            // ShowCrossPromoPopup. The button is not kept in any field; it is reachable only
            // through Buttons.
            MakeButton("CrossPromoSticker", sticker, promo.ShowCrossPromoPopup);
        }

        // The level select: tiles along the map's solution chain, the player standing on the
        // selected level, the seasonal tile and the home button.
        private static void BuildMap<T>(string levelMap, bool scrollable) where T : MapController
        {
            Camera();
            var light = Make("Directional Light").AddComponent<Light>();
            var canvas = UI("Canvas", null);
            var background = UI("Background", canvas).AddComponent<Image>();
            var levels = Make("LevelContainer");
            var posters = Make("PosterContainer");
            // The seasonal tile is an in-scene MapTile, not an asset. It is parented into
            // LevelContainer with worldPositionStays false, so it keeps its local position inside
            // the container.
            var christmasTile = MapTile(false);
            christmasTile.transform.SetParent(levels.transform, false);

            var mapGo = Make("MapController");
            var map = mapGo.AddComponent<T>();
            // MapTile returns the GameObject, so the controller is fetched back with GetComponent.
            map.ChristmasTile = christmasTile.GetComponent<MapTileController>();
            // No level of its own: the teleport to it starts none.
            map.ChristmasTile.LevelNumber = -1;
            // TilePrefab is a second MapTile, this one marked as an asset, unlike the seasonal
            // tile above.
            map.TilePrefab = MapTile(true);
            map.ExitTilePrefab = ExitTile<MapExitTileController>();
            map.TeleportParticle = Particle("TeleportParticle");
            // Resources.Load gives null when no TextAsset exists at the path. MapScene asks for
            // Levels/map, and ChristmasMapScene asks for Levels/christmas-map.
            map.LevelMap = Resources.Load<TextAsset>("Levels/" + levelMap);
            map.Player = PlayerObject();
            // Posters is read before anything here assigns it, so the controller must already hold
            // a non-null array. Each slot gets a child of PosterContainer named Poster0, Poster1
            // and so on, each with a SpriteRenderer.
            for (var i = 0; i < map.Posters.Length; i++)
            {
                map.Posters[i] = Make("Poster" + i, posters);
                map.Posters[i].AddComponent<SpriteRenderer>();
            }
            map.DirectionalLight = light;
            map.BackgoundImage = background;
            map.FogImage = Make("Fog").AddComponent<SpriteRenderer>();
            map.LevelContainer = levels;
            map.PosterContainer = posters;
            map.TeleportSound = new AudioClip();
            // Popup<T> already gave this popup one button for each of its public Button fields.
            map._christmasWarnPopup = Popup<SimplePopup>("ChristmasWarnPopup", canvas);
            // MapScene passes true, and ChristmasMapScene passes false.
            map.IsScrolable = scrollable;
            MakeButton("HomeButton", canvas, map.GoHomeHandler);
        }

        // A level: the board with its tile prefabs, the player, the buttons, the level's popups.
        private static void BuildGame()
        {
            var camera = Camera();
            var cameraControl = Make("CameraControl").AddComponent<CameraControl>();
            cameraControl.CameraObject = camera;
            // The Fog transform is a child of the camera, so it follows the camera in the
            // hierarchy.
            cameraControl.Fog = Make("Fog", camera.gameObject).transform;
            var light = Make("Directional Light").AddComponent<Light>();
            // This separate root fog with a SpriteRenderer is the one GameController gets.
            // CameraControl's Fog above is a bare transform.
            var fog = Make("FogImage").AddComponent<SpriteRenderer>();
            var canvas = UI("Canvas", null);
            var background = UI("Background", canvas).AddComponent<Image>();

            var boardGo = Make("BoardController");
            boardGo.AddComponent<AudioSource>();
            var board = boardGo.AddComponent<BoardController>();
            board.TileGameObject = BoardTile();
            board.ExitTileGameObject = ExitTile<ExitTileController>();
            board.HintParticle = Asset(Make("HintParticle"));
            board.TileDownSound = new AudioClip();
            board.ExitLiftSound = new AudioClip();
            board.ShootShaibaSound = new AudioClip();
            var player = PlayerObject();

            var gameGo = Make("GameController");
            gameGo.AddComponent<AudioSource>();
            var game = gameGo.AddComponent<GameController>();
            // Six backgrounds and six material sets are built side by side in one loop.
            var backgrounds = new BackgroundVO[6];
            var materials = new TileMaterialVO[6];
            for (var i = 0; i < 6; i++)
            {
                backgrounds[i] = new BackgroundVO { Background = new Sprite() };
                materials[i] = new TileMaterialVO();
                // Reflection fills every public field of TileMaterialVO with a fresh Material
                // named after the field, so a new public field needs no change here. Each set gets
                // its own objects: materials[0].NormalMaterial and materials[1].NormalMaterial are
                // different Materials, both named NormalMaterial.
                foreach (var f in typeof(TileMaterialVO).GetFields())
                {
                    f.SetValue(materials[i], new Material { name = f.Name });
                }
            }
            // These go through Set, so they may be non-public serialized fields of GameController.
            Set(game, "Backgrounds", backgrounds);
            Set(game, "Materials", materials);
            game.CameraControlComponent = cameraControl;
            game.BackgroundImage = background;
            game.FogImage = fog;
            game.DirectionalLight = light;

            var panel = UI("ButtonsPanel", canvas);
            game.ButtonsPanel = panel;
            game.HintButton = MakeButton("HintButton", panel, game.HintButtonClickListener);
            // The hint count text is a child of the hint button, not stored in a field.
            UI("HintsText", game.HintButton.gameObject).AddComponent<Text>();
            game.RestartButton = MakeButton("RestartButton", panel, game.RestartListener);
            game.MapButton = MakeButton("MapButton", panel, game.BackToLevelSelectScene);
            game.HomeButton = MakeButton("HomeButton", panel, game.HomeButtonListener);
            game.UndoButton = MakeButton("UndoButton", panel, game.UndoButtonListener);
            game.WinSimulateButton = MakeButton("WinSimulateButton", panel, game.SimulateLevelWin);
            // Glow adds GlowController to the button's own object and puts an inactive Glow image
            // under it as a child.
            game.HintGlowController = Glow(game.HintButton);
            game.RestartGlowController = Glow(game.RestartButton);
            game.UndoGlowController = Glow(game.UndoButton);
            // This needs the hint button to exist, so it is set after MakeButton has made the
            // button.
            board.HintButtonTransform = game.HintButton.transform;
            // Both blockers start inactive.
            Set(game, "_hintBlocker", UI("HintBlocker", canvas, false).AddComponent<Image>());
            Set(game, "_undoBlocker", UI("UndoBlocker", canvas, false).AddComponent<Image>());
            game.TeleportParticle = Particle("TeleportParticle");
            // GetFields() without flags sees only public fields, so only public AudioClip fields
            // get a clip. A non-public sound field would stay null unless it is set here by name.
            foreach (var f in typeof(GameController).GetFields())
            {
                if (f.FieldType == typeof(AudioClip)) f.SetValue(game, new AudioClip());
            }
            Set(game, "_tutorialMobileController", UI("TutorialArrow", canvas, false).AddComponent<TutorialController>());
            Set(game, "_playerController", player);
            Set(game, "_boardController", board);
            Set(game, "_snowParticle", Make("Snow").AddComponent<ParticleSystem>());

            // Picture and Shine are made as children of the popup after Popup<T> has made its
            // buttons.
            game._levelEndScene = Popup<LevelCompleteSceneController>("LevelCompletePopup", canvas);
            game._levelEndScene.Picture = UI("Picture", game._levelEndScene.gameObject).AddComponent<RawImage>();
            game._levelEndScene.Shine = UI("Shine", game._levelEndScene.gameObject).transform;
            game._hintPopup = Popup<HintPopupController>("HintPopup", canvas);
            // The array's length comes from the controller. Popup<T> skipped this array because
            // its type is Button[] and not Button, so the slots are filled here, named PackButton0
            // upward, each with no listener.
            for (var i = 0; i < game._hintPopup.PackButtons.Length; i++)
            {
                game._hintPopup.PackButtons[i] = MakeButton("PackButton" + i, game._hintPopup.gameObject, null);
            }
            game._notifyPopup = Popup<NotifyPopupController>("NotifyPopup", canvas);
            game._stuckPopup = Popup<UseHintsPopupController>("StuckPopup", canvas);
            game._removeAdsPopup = Popup<RemoveAdsPopupController>("RemoveAdsPopup", canvas);
            game._useHintPopup = Popup<FreeHintsPopupController>("FreeHintsPopup", canvas);
            game._useHintPopup.HintsAmountText = UI("HintsAmount", game._useHintPopup.gameObject).AddComponent<Text>();
            game._useHintPopup.BulbImage = UI("Bulb", game._useHintPopup.gameObject).AddComponent<Image>();
            game._ratePopup = Popup<RatePopupController>("RatePopup", canvas);
            // These three are non-public SimplePopup fields, so they are set by reflection.
            Set(game, "_newMechanics1Popup", Popup<SimplePopup>("NewMechanics1Popup", canvas));
            Set(game, "_newMechanics2Popup", Popup<SimplePopup>("NewMechanics2Popup", canvas));
            Set(game, "_pickUpPopup", Popup<SimplePopup>("PickUpPopup", canvas));
        }

        private static Camera Camera()
        {
            return Make("Main Camera").AddComponent<Camera>();
        }

        // The walking robot: its animator on the model, the hand the picker goes to.
        private static PlayerController PlayerObject()
        {
            // The Animator is on the child named Model and not on Player, so a lookup from Player
            // needs GetComponentInChildren. PickerPlaceholder is a child transform.
            var go = Make("Player");
            go.AddComponent<AudioSource>();
            var player = go.AddComponent<PlayerController>();
            Make("Model", go).AddComponent<Animator>();
            player.PickerPlaceholder = Make("PickerPlaceholder", go).transform;
            player.MoveSound = new AudioClip();
            player.PickSound = new AudioClip();
            player.StickSound = new AudioClip();
            return player;
        }

        // A tile template: the tile's mesh and renderer, its column below, and the controller T.
        private static GameObject Tile<T>(string name) where T : TileController
        {
            // This returns the GameObject, not T, so callers fetch the controller with
            // GetComponent. The mesh and renderer sit on the root, and the column is a child with
            // its own MeshRenderer.
            var go = Make(name);
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            var tile = go.AddComponent<T>();
            tile.Column = Make("Column", go);
            tile.Column.AddComponent<MeshRenderer>();
            return go;
        }

        // The board's tile prefab, with the props of every tile kind.
        private static GameObject BoardTile()
        {
            var go = Tile<TileController>("Tile");
            var tile = go.GetComponent<TileController>();
            // These are two ColorPickerVO sets, each made of four separate asset objects. The
            // props are root objects marked as assets, not children of the tile.
            tile.ColorPickers = new[] { Pickers(), Pickers() };
            tile.RedColorBall = Ball("RedColorBall");
            tile.YellowColorBall = Ball("YellowColorBall");
            tile.HintPrefab = Asset(Make("Hint"));
            // Only the placeholder and the two buttons are children of the tile, and the two
            // buttons start inactive.
            tile.ColorPickerPlaceholder = Make("ColorPickerPlaceholder", go).transform;
            tile.RectMesh = new Mesh();
            tile.CircleMesh = new Mesh();
            tile.NormalMesh = new Mesh();
            tile.TeleportMesh = new Mesh();
            tile.BridgeMesh = new Mesh();
            tile.SlideMesh = new Mesh();
            tile.SlidePropailer = Asset(Make("SlidePropeller"));
            tile.TeleportButton = Make("TeleportButton", go, false);
            tile.BridgeButton = Make("BridgeButton", go, false);
            tile.ParticleFlameRed = Asset(Particle("ParticleFlameRed"));
            tile.ParticleFlameBlue = Asset(Particle("ParticleFlameBlue"));
            tile.ParticleFlameYellow = Asset(Particle("ParticleFlameYellow"));
            tile.ParticleFlameGreen = Asset(Particle("ParticleFlameGreen"));
            tile.PutSound = new AudioClip();
            tile.PutWrongSound = new AudioClip();
            return Asset(go);
        }

        private static ColorPickerVO Pickers()
        {
            return new ColorPickerVO
            {
                RedColorPicker = Asset(Make("RedColorPicker")),
                BlueColorPicker = Asset(Make("BlueColorPicker")),
                YellowColorPicker = Asset(Make("YellowColorPicker")),
                GreenPicker = Asset(Make("GreenColorPicker"))
            };
        }

        private static GameObject Ball(string name)
        {
            var go = Make(name);
            // The ball spins through RotateController on the axis named by the string "y".
            go.AddComponent<RotateController>().Axis = "y";
            return Asset(go);
        }

        // A map tile: its level number label and its colours and materials. The template is an
        // asset; the seasonal tile is one in the scene.
        private static GameObject MapTile(bool asset)
        {
            var go = Tile<MapTileController>("MapTile");
            var tile = go.GetComponent<MapTileController>();
            // The Label child carries the TextMesh and is not stored in a field.
            Make("Label", go).AddComponent<TextMesh>();
            tile.MainMaterial = new Material();
            tile.AlternativeMaterial = new Material();
            tile.MainColumnMaterial = new Material();
            tile.AlternativeColumnMaterial = new Material();
            tile.MainDeactivatedMaterial = new Material();
            tile.AlternativeDeactivatedMaterial = new Material();
            // The label's colour per band of 20 levels; the last one is for locked levels.
            tile.Colors = new[] { Color.green, Color.yellow, Color.red, new Color(0, 1, 1), new Color(0, 0, 1), new Color(0.5f, 0.5f, 0.5f) };
            // BuildMap passes true for TilePrefab and false for the seasonal tile, which stays in
            // the scene.
            return asset ? Asset(go) : go;
        }

        // The exit tile: the two blocks that sink as puzzles are solved, and its column.
        private static GameObject ExitTile<T>() where T : ExitTileController
        {
            // The map uses this with MapExitTileController and the board with ExitTileController.
            // Both blocks and the column are children, each with its own MeshRenderer.
            var go = Make("ExitTile");
            go.AddComponent<MeshRenderer>();
            var exit = go.AddComponent<T>();
            exit.FirstBlock = Make("FirstBlock", go);
            exit.SecondBlock = Make("SecondBlock", go);
            exit.Column = Make("Column", go);
            exit.FirstBlock.AddComponent<MeshRenderer>();
            exit.SecondBlock.AddComponent<MeshRenderer>();
            exit.Column.AddComponent<MeshRenderer>();
            return Asset(go);
        }

        private static GameObject Particle(string name)
        {
            // The ParticleSystem sits on a child named Particles, so the returned root has none of
            // its own.
            var go = Make(name);
            Make("Particles", go).AddComponent<ParticleSystem>();
            return go;
        }

        private static GlowController Glow(Button button)
        {
            var glow = button.gameObject.AddComponent<GlowController>();
            glow.Glow = UI("Glow", button.gameObject, false).AddComponent<Image>();
            return glow;
        }

        private static GameObject Hidden(string name, GameObject parent)
        {
            // Every popup root passes through here, so Popups lists them all, and each starts
            // inactive.
            var go = UI(name, parent, false);
            Popups.Add(go);
            return go;
        }

        // A hidden popup whose Button fields each get a button named after the field.
        private static T Popup<T>(string name, GameObject parent) where T : MonoBehaviour
        {
            var go = Hidden(name, parent);
            var popup = go.AddComponent<T>();
            // Only public fields of exactly type Button get a button, named after the field. For
            // example, a public field CloseButton gets a child button named CloseButton.
            foreach (var f in typeof(T).GetFields())
            {
                if (f.FieldType == typeof(Button)) f.SetValue(popup, MakeButton(f.Name, go, null));
            }
            return popup;
        }

        private static Button MakeButton(string name, GameObject parent, UnityAction onClick)
        {
            var go = UI(name, parent);
            // The Image is added before the Button, so the button has a graphic on its own object.
            // Every button is added to Buttons, whether or not it has a handler.
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            if (onClick != null) button.onClick.AddListener(onClick);
            Buttons.Add(button);
            return button;
        }

        private static GameObject Make(string name, GameObject parent = null, bool active = true)
        {
            var go = new GameObject(name);
            // worldPositionStays false keeps the new object's local transform under the parent.
            // SetActive(false) deactivates only this object, and its children then count as
            // inactive in the hierarchy.
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        private static GameObject UI(string name, GameObject parent, bool active = true)
        {
            var go = new GameObject(name);
            // In Unity, adding a RectTransform replaces the plain Transform, and this happens
            // before parenting. Otherwise this is the same as Make.
            go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        private static GameObject Asset(GameObject go)
        {
            // The same object is returned, so a call can wrap a Make call inline.
            Host.MarkAsset(go);
            return go;
        }

        // Sets a [SerializeField] private field, as the scene file does.
        private static void Set(object target, string field, object value)
        {
            // The field is looked up by its exact name, public or not. If the name is wrong,
            // GetField returns null and the SetValue call throws a NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .SetValue(target, value);
        }
    }
}
