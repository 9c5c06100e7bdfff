/*
 * Runs one gameplay scene of a tile-sliding puzzle. Awake caches the scene's controllers, and
 * Start builds the board for the current level. Each swipe becomes a queued move command, and a
 * command runs only while the player is idle. The board and player controllers report progress
 * back through events: move finished, slide, teleport, undo step, start or exit lift done, and
 * level complete. Those handlers pick the next step: run the next queued move, keep stepping back
 * during undo, fail and restart, or finish the level. Finishing a level saves progress in
 * UserData, may show a rate or share popup, and then either rebuilds the board in place for the
 * next level or loads a map or intro scene. Every popup suspends input by unsubscribing
 * AddMoveCommand from the static GesturesController.SwipeListener, and the popup's close handler
 * restores it through AddGestureListener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Game.VO;
using Assets.Scripts.UIControllers;
using Assets.Scripts.Utils;
using DG.Tweening;
using I2.Loc;
using Scripts.Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// Must share its GameObject with an AudioSource, because Awake reads one with GetComponent and
    /// every sound in this class plays through it.
    /// </summary>
    public class GameController : MonoBehaviour
    {
        public delegate void GameAction();

        public delegate void HintUsedAction();

        public delegate void LevelFailedAction();

        /// <summary>
        /// Raised from NextListener with the board's IsOriginalPath, IsBoardClean and
        /// GetTotalPuzzlesNumber results for the level just completed.
        /// </summary>
        public delegate void LevelPassedAction(bool isOriginalPath, bool isBoardClean, int colorsNumber);

        public delegate void PlayerMovedAction();

        public delegate void ShareAction();

        /// <summary>
        /// Indexed 0 to 5 by SetBackground: 0 to 4 are bands of twenty standard levels, and 5 is
        /// the Christmas map.
        /// </summary>
        [SerializeField] private BackgroundVO[] Backgrounds = new BackgroundVO[6];
        public CameraControl CameraControlComponent;

        /// <summary>
        /// Uses the same 0 to 5 index as Backgrounds, so the two arrays must stay in matching
        /// order.
        /// </summary>
        [SerializeField] private TileMaterialVO[] Materials = new TileMaterialVO[6];

        /// <summary>
        /// FIFO queue of pending moves. AddMoveCommand appends to it, and
        /// ExecuteNextCommandIfPossible takes from index 0. SlideListener pushes the current
        /// command back to the front. Undo, restart, level finish and level change all clear it.
        /// </summary>
        private List<Command> _commands = new List<Command>();

        public LevelCompleteSceneController _levelEndScene;
        public HintPopupController _hintPopup;
        public NotifyPopupController _notifyPopup;
        public UseHintsPopupController _stuckPopup;
        public RemoveAdsPopupController _removeAdsPopup;
        public FreeHintsPopupController _useHintPopup;
        public RatePopupController _ratePopup;

        /// <summary>
        /// The two new-mechanics popups and the pick-up popup are each shown from CreateBoard only
        /// while their UserData flag asks for them.
        /// </summary>
        [SerializeField] private SimplePopup _newMechanics1Popup;
        [SerializeField] private SimplePopup _newMechanics2Popup;
        [SerializeField] private SimplePopup _pickUpPopup;

        /// <summary>
        /// Shown after bonus hints are granted. The next hint-button click hides it and restores
        /// swipe input.
        /// </summary>
        [SerializeField] private Image _hintBlocker;
        /// <summary>
        /// Shown once, the first time the player leaves the original path on level 3 or later.
        /// UndoButtonListener hides it.
        /// </summary>
        [SerializeField] private Image _undoBlocker;

        public Image BackgroundImage;
        public SpriteRenderer FogImage;
        public Light DirectionalLight;
        private LevelCompleteSceneController _levelCompleteScene;
        /// <summary>
        /// Counts restarts on levels 3 and up since the level began or a hint was last used.
        /// RequestHintUsage makes the hint button glow when the count mod 4 equals 3. For example,
        /// the third restart gives 3, so the button glows if any hints are left.
        /// </summary>
        private int _currentSessionNumber;
        public GlowController HintGlowController;
        public GlowController RestartGlowController;
        public GlowController UndoGlowController;
        public Button HintButton;
        public Button RestartButton;
        public Button MapButton;
        public Button HomeButton;
        public Button UndoButton;
        public Button WinSimulateButton;
        public GameObject ButtonsPanel;
        public GameObject TeleportParticle;

        public AudioClip MainSound;
        public AudioClip ChristmasSound;
        public AudioClip NoMoveSound;
        public AudioClip LoseSound;
        public AudioClip WinSound;
        public AudioClip HintSound;
        public AudioClip ElevatorSound;
        public AudioClip TeleportSound;

        /// <summary>
        /// Assigned only while the intro level is unpassed. Each use checks IsIntroLevelPassed
        /// first, except FinishLevel, which checks for null and then clears the field.
        /// </summary>
        private Assets.Scripts.UIControllers.ITutorial _tutorialController;

        [SerializeField] private TutorialController _tutorialMobileController;
        [SerializeField] private TutorialStandaloneController _tutorialStandaloneController;
        [SerializeField] private PlayerController _playerController;
        [SerializeField] private BoardController _boardController;
        [SerializeField] private ParticleSystem _snowParticle;

        private LevelVO _originLevelData;
        private IList<TileVO> _currentLevelData;
        private IList<TileVO> _destroyedTilesData;
        private TileController _currentTile;
        private PopupManager _popupManager;
        private LevelController _levelController;
        private WizzoController _wizzoController;
        private BoardCoordinate _spawnBoardCoordinates;
        private float _currentLevelY;
        private Vector3 _adjustedPosition;
        private float _defaultCameraY;
        private Tweener _levitateTween;
        private List<TileVO> _previousLevelTileMap;
        private List<TileVO> _hintTiles;
        /// <summary>
        /// The command last taken from the queue. SlideListener re-queues it so a slide keeps going
        /// in the same direction.
        /// </summary>
        private Command _currentCommand;

        /// <summary>
        /// The destination tile chosen by MovePlayer. PlayerMovedListener and FinishLevel read it
        /// later, and the undo paths overwrite it with the tile being stepped back to.
        /// </summary>
        private TileVO _nextTile;
        private GameObject _houses;
        /// <summary>
        /// Set when the player moves onto the exit of a solved puzzle. It makes AddMoveCommand
        /// ignore new swipes and makes PlayerMovedListener call FinishLevel instead of the normal
        /// checks.
        /// </summary>
        private bool _isLevelPassed;
        private AudioSource _audioSource;
        private bool _isSoundEnabled;
        /// <summary>
        /// True once a hint has been started with StartHint. PuzzleSolvedListener uses it to
        /// re-enable the hint button when the player is back on the original path.
        /// </summary>
        private bool _hintButtonWasClicked;
        private HeyzapController _heyzapController;
        private StoreController _storeController;
        private NativesController _nativesController;
        private AnalyticsController _analyticsController;
        private UserData _userData;
        private Texture2D _screenShot;
        private Text _hintsAvailableText;
        /// <summary>
        /// Holds the latest board capture from TakeScreenshot. Save copies it into the level-end
        /// popup's image, and each new capture destroys the previous texture first.
        /// </summary>
        private RenderTexture currentRT;
        /// <summary>
        /// A dimmed tint, parsed once in Awake, used for the disabled restart button and the
        /// disabled hint counter text.
        /// </summary>
        private Color disabledRestartColor;

        /// <summary>
        /// The direction of the last accepted move. ShootTheBall uses it to push a colour ball.
        /// </summary>
        private SwipeDirection _lastDirection;
        /// <summary>
        /// Set by UndoButtonListener and cleared in PlayerMovedListener once a step back lands on a
        /// non-slide tile. While set, PlayerMovedListener and TeleportDelayCoroutine walk backwards
        /// instead of running the forward-move logic.
        /// </summary>
        private bool _isUndo;
        /// <summary>
        /// Counts undos since the last forward move. SetUndoButtonActive allows undo only while it
        /// is below MAX_UNDO_IN_SEQUENCE, which is 1. So after one undo the count is 1, the button
        /// stays off, and it returns only after a forward move resets the count to 0.
        /// </summary>
        private int _undoCounter;
        private readonly int MAX_UNDO_IN_SEQUENCE = 1;
        /// <summary>
        /// The localized "level" term plus a space. Loading titles are built as this prefix plus a
        /// 1-based level number.
        /// </summary>
        private string _levelPrefix;
        /// <summary>
        /// Set through the board's HintReceivedListener. FinishLevel records it in UserData with
        /// SetBoardHintReceived.
        /// </summary>
        private bool _isHintReceived;
        private int _freeHintsAmount;
        /// <summary>
        /// The result of ShootColorBall for the current move. While true, SetUndoButtonActive keeps
        /// undo disabled.
        /// </summary>
        private bool _isShotInHole;

        /// <summary>
        /// Raised after each forward move that does not finish the level.
        /// </summary>
        public event GameAction GameActionListener;
        //---- Event for native features ----

        public event LevelPassedAction LevelPassedListener;
        public event ShareAction NativeShareListener;
        public event LevelFailedAction LevelFailedListener;
        public event PlayerMovedAction PlayerMoveListener;
        public event HintUsedAction HintUsedListener;

        /// <summary>
        /// Each FindObjectOfType result must exist in the scene, or the member access right after
        /// it throws. _userData must be found before the music choice and the hint counter text
        /// below.
        /// </summary>
        private void Awake()
        {
            _levelPrefix = LocalizationManager.GetTermTranslation("level") + " ";


            ColorUtility.TryParseHtmlString("#C8C8C880", out disabledRestartColor);
            _audioSource = GetComponent<AudioSource>();
            _popupManager = FindObjectOfType<PopupManager>();
            // Popup canvas renders through the gameplay camera so it lines up with the board view.
            _popupManager.GetComponent<Canvas>().worldCamera = CameraControlComponent.CameraObject;

            _levelController = FindObjectOfType<LevelController>();
            FindObjectOfType<NativesController>().AchievementController.SetGameController(this);
            _storeController = FindObjectOfType<StoreController>();
            _wizzoController = FindObjectOfType<WizzoController>();
            _nativesController = FindObjectOfType<NativesController>();
            _analyticsController = FindObjectOfType<AnalyticsController>();
            _userData = FindObjectOfType<UserData>();

            _heyzapController = FindObjectOfType<HeyzapController>();

            // Only the Christmas map keeps the snow particle. Every other map destroys it and
            // plays the main track.
            if (_userData.IsChristmasMap)
            {
                _audioSource.clip = ChristmasSound;
            }
            else
            {
                Destroy(_snowParticle);
                _audioSource.clip = MainSound;
            }

            _audioSource.Play();

            // These three UserData subscriptions are undone in RemoveListeners before the scene
            // changes.
            _userData.HintsUpdated += HintsUpdated;
            _userData.InterstitialClosedListener += InterstitialClosedListener;
            _userData.LevelFailedListener += CheckForCrossPromo;

            _hintsAvailableText = HintButton.GetComponentInChildren<Text>();
            _hintsAvailableText.text = _userData.HintsAvailable.ToString();


            // The tutorial controller is chosen only for an unpassed intro level, and later calls
            // test the same flag before using it.
            if (_userData.IsIntroLevelPassed == 0)
            {
                _tutorialController = _tutorialMobileController;
            }

            // The win-simulate button, which calls SimulateLevelWin, exists only in debug builds.
            if (!Debug.isDebugBuild)
            {
                WinSimulateButton.gameObject.SetActive(false);
            }

            // In demo mode the map and hint buttons are hidden, and the home and undo buttons move
            // into their screen slots.
            if (_userData.IsDemo)
            {
                MapButton.gameObject.SetActive(false);
                HomeButton.transform.position = MapButton.transform.position;

                HintButton.gameObject.SetActive(false);
                UndoButton.transform.position = HintButton.transform.position;
            }
        }

        // Use this for initialization
        private void Start()
        {
            if (_userData.IsMusicEnabled)
            {
                _audioSource.Play();
            }
            else
            {
                _audioSource.Stop();
            }

            _hintButtonWasClicked = false;
            _isHintReceived = false;

            _isSoundEnabled = _userData.IsSoundEnabled;

            // Stops the AudioSource on the AudioSourceController object, so only this scene's
            // track keeps playing.
            FindObjectOfType<AudioSourceController>().GetComponent<AudioSource>().Stop();
            _popupManager.StopLoadingScene();

            AddListeners();
            CreateHouses();
            CreateBoard(_levelController.GetCurrentLevel());
        }

        /// <summary>
        /// The banner ad stays hidden while this controller is enabled and is shown again when it
        /// is disabled.
        /// </summary>
        private void OnDisable()
        {
            _heyzapController.ShowBanner();
        }

        private void OnEnable()
        {
            _heyzapController.HideBanner();
        }

        /// <summary>
        /// Called once from Start. PickAnimationComplete resumes the queue after a colour picker is
        /// picked up, and LoseAnimationComplete turns a fall into a hole into an automatic restart.
        /// </summary>
        private void AddListeners()
        {
            AddGestureListener();
            GesturesController.BackButtonListener += BackToLevelSelectScene;


            _playerController.PlayerMoveListener += PlayerMovedListener;
            _playerController.PickAnimationCompleteListener += ExecuteNextCommandIfPossible;
            _playerController.LoseAnimationCompleteListener += RestartListener;
        }

        //Create a set of tiles for given level
        private void CreateBoard(LevelVO levelData)
        {
            SetBackground();

            // Restart stays off until the queue first drains in ExecuteNextCommandIfPossible.
            RestartButton.interactable = false;
            RestartButton.GetComponent<Image>().color = disabledRestartColor;

            _currentSessionNumber = 0;
            _undoCounter = 0;

            _hintButtonWasClicked = false;
            _isHintReceived = false;
            _isShotInHole = false;

            SetHintButtonActive(true);

            //Locks map scene navigation
            if (_userData.IsIntroLevelPassed == 0)
            {
                MapButton.interactable = false;
            }
            else
            {
                MapButton.interactable = true;
            }

            _isLevelPassed = false;

            //Removing of the board controller if it is already active
            if (_boardController.IsActive())
            {
                _boardController.LevelCompleteListener -= LevelCompleteListener;
                _boardController.StartTileLiftCompleteListener -= StartTileAnimationFinished;
                _boardController.RestoreBoardCompleteListener -= RestoreBoardCompleteListener;
                _boardController.DestroyLevelCompleteListener -= DestroyLevelCompleteListener;
                _boardController.TeleportEventListener -= TeleportEventListener;
                _boardController.PreviousTileActivatedListener -= PreviousTileActivatedListener;
                _boardController.SlideListener -= SlideListener;
                _boardController.HintReceivedListener -= HintReceivedListener;
                _boardController.PuzzleSolvedListener -= PuzzleSolvedListener;
                _boardController.DestroyLevel();
            }

            _boardController.CreateLevel(levelData);

            // Each onboarding popup unsubscribes AddMoveCommand so swipes are ignored while it is
            // open. Its submit handler restores input through AddGestureListener.
            if (!_userData.IsPickUpPopupShown && _boardController.HasHintTile)
            {
                GesturesController.SwipeListener -= AddMoveCommand;
                _userData.IsPickUpPopupShown = true;
                _popupManager.ShowPopup(_pickUpPopup.gameObject);
                _pickUpPopup.SubmitListener += CloseSimplePopup;
            }

            // Board layout is adjusted to the camera before the player is placed, so
            // UpdatePosition works in the adjusted layout.
            _boardController.AdjustBoardForCamera(CameraControlComponent);

            _boardController.LevelCompleteListener += LevelCompleteListener;
            _boardController.StartTileLiftCompleteListener += StartTileAnimationFinished;
            _boardController.RestoreBoardCompleteListener += RestoreBoardCompleteListener;
            _boardController.DestroyLevelCompleteListener += DestroyLevelCompleteListener;
            _boardController.TeleportEventListener += TeleportEventListener;
            _boardController.PreviousTileActivatedListener += PreviousTileActivatedListener;
            _boardController.SlideListener += SlideListener;
            _boardController.PuzzleSolvedListener += PuzzleSolvedListener;
            _boardController.HintReceivedListener += HintReceivedListener;

            //set player to the start tile
            _playerController.transform.SetParent(_boardController.GetCurrentTile().Obj.transform);
            // Marks the player busy during the lift, which keeps ExecuteNextCommandIfPossible from
            // running queued moves.
            _playerController.SetIsMoving(true);
            _boardController.LiftStartTile();
            _playerController.UpdatePosition(_boardController.GetCurrentTile());

            _analyticsController.SendLevelStartEvent(
                _userData.IsChristmasMap ? _userData.SelectedChristmasLevel : _userData.SelectedLevel,
                _userData.IsChristmasMap);

            if (_userData.ShowNewMechanics1)
            {
                GesturesController.SwipeListener -= AddMoveCommand;
                _popupManager.ShowPopup(_newMechanics1Popup.gameObject);
                _newMechanics1Popup.SubmitListener += CloseInfoPopup;
            }

            if (_userData.ShowNewMechanics2)
            {
                GesturesController.SwipeListener -= AddMoveCommand;
                _popupManager.ShowPopup(_newMechanics2Popup.gameObject);
                _newMechanics2Popup.SubmitListener += CloseInfoPopup;
            }
        }

        /// <summary>
        /// StartTileAnimationFinished skips the screenshot while a new-mechanics popup is open, so
        /// closing one takes the capture and then restores swipe input.
        /// </summary>
        public void CloseInfoPopup()
        {
            _popupManager.RemoveCurrentPopup();
            StartCoroutine(TakeScreenshot());
            AddGestureListener();
        }

        private void HintReceivedListener()
        {
            _isHintReceived = true;
        }

        /// <summary>
        /// Maps the level to a theme index. For example, SelectedLevel 45 is not below 40 but is
        /// below 60, so it gives index 2. Levels 80 and up use 4, and the Christmas map always uses
        /// 5.
        /// </summary>
        private void SetBackground()
        {
            int index = 0;
            if (!_userData.IsChristmasMap)
            {
                if (_userData.SelectedLevel < 20)
                {
                    index = 0;
                }
                else if (_userData.SelectedLevel < 40)
                {
                    index = 1;
                }
                else if (_userData.SelectedLevel < 60)
                {
                    index = 2;
                }
                else if (_userData.SelectedLevel < 80)
                {
                    index = 3;
                }
                else
                {
                    index = 4;
                }
            }
            else
            {
                index = 5;
            }

            // Materials are set on the TileController type itself, and CreateBoard calls this
            // before CreateLevel builds the tiles.
            TileController.SetMaterials(Materials[index]);

            BackgroundImage.sprite = Backgrounds[index].Background;
            RenderSettings.ambientLight = Backgrounds[index].RenderLightColor;
            FogImage.color = Backgrounds[index].FogLightColor;
            DirectionalLight.color = Backgrounds[index].DirectionalLightColor;
        }

        /// <summary>
        /// Loads a decoration prefab from Resources by name. The intro uses "tutorial". Standard
        /// levels add 1 to the zero-based SelectedLevel, so level 0 loads "level1", and level 100
        /// or more loads nothing. GoToNextLevel calls this after FinishLevel has already advanced
        /// SelectedLevel.
        /// </summary>
        private void CreateHouses()
        {
            if (_userData.IsIntroLevelPassed == 0)
            {
                _houses = Instantiate(Resources.Load("tutorial")) as GameObject;
                _houses.transform.position = Vector3.zero;
            }
            else if (!_userData.IsChristmasMap)
            {
                if (_userData.SelectedLevel < 100)
                {
                    _houses = Instantiate(Resources.Load("level" + (_userData.SelectedLevel + 1))) as GameObject;
                    _houses.transform.position = Vector3.zero;
                }
            }
            else
            {
                _houses = Instantiate(Resources.Load("christmas-level" + (_userData.SelectedChristmasLevel + 1))) as
                    GameObject;
                _houses.transform.position = Vector3.zero;
            }
        }

        /// <summary>
        /// Swipes after the exit move are ignored. _isLevelPassed is set when the player steps onto
        /// the exit tile of a solved puzzle.
        /// </summary>
        public void AddMoveCommand(SwipeDirection direction)
        {
            if (!_isLevelPassed)
            {
                // A swipe made while the player is busy just waits in the queue until a completion
                // handler calls ExecuteNextCommandIfPossible again.
                _commands.Add(new PlayerMoveCommand(this, direction));
                ExecuteNextCommandIfPossible();
            }
        }


        /// <summary>
        /// Runs at most one queued command per call. A later call from a completion handler runs
        /// the next one. When the queue is empty and the player is idle, it re-enables undo and
        /// restart.
        /// </summary>
        private void ExecuteNextCommandIfPossible()
        {
            // One-time undo introduction: on level 3 or later, the first time the path leaves the
            // original, it clears the queue, blocks swipes, shows the blocker and makes the undo
            // button glow. The flag stops this from repeating, and UndoButtonListener restores
            // input.
            if (!_userData.IsUndoIndroduce && !_boardController.IsOriginalPath() && _userData.SelectedLevel >= 3)
            {
                _undoBlocker.gameObject.SetActive(true);
                _commands.Clear();
                GesturesController.SwipeListener -= AddMoveCommand;
                _userData.IsUndoIndroduce = true;
                UndoGlowController.StartAnimation();
            }

            if (!_playerController.IsPlayerInAction())
            {
                if (_commands.Count != 0)
                {
                    _currentCommand = _commands[0];
                    _commands.RemoveAt(0);
                    _currentCommand.Execute();
                }
                else
                {
                    // Undo is not offered while the player stands on the tile recorded as a colour
                    // hole's origin.
                    if (!_boardController.GetCurrentTile().IsColorHoleOrigin)
                    {
                        SetUndoButtonActive(true);
                    }

                    RestartButton.interactable = true;
                }
            }
        }


        /// <summary>
        /// Resolves one swipe. A colour ball ahead is pushed only if the tile beyond it is an
        /// active empty Normal or Extra tile, or one that became normal, or a colour hole of the
        /// ball's colour; otherwise the move is refused. The exit needs IsPuzzleSolved, and a
        /// colour picker can be held one at a time.
        /// </summary>
        public void MovePlayer(SwipeDirection direction)
        {
            // The ball and shot flags are cleared on every swipe, so a result from the previous
            // move cannot disable undo for this one.
            _boardController.SetCurrentColorBall(null);
            _isShotInHole = false;

            // _nextTile is the landing tile from GetNextTile, and neighborTile is the adjacent
            // tile from CheckTileByDirection. The branches below read either one, and the picker
            // case compares them.
            _nextTile = _boardController.GetNextTile(_boardController.GetCurrentTile(), direction);
            TileVO neighborTile = _boardController.CheckTileByDirection(_boardController.GetCurrentTile(), direction);

            //tile is not null
            if (neighborTile != null)
            {
                // Both buttons stay off while the move runs. ExecuteNextCommandIfPossible turns
                // them back on when the queue drains.
                UndoButton.interactable = false;
                RestartButton.interactable = false;

                _lastDirection = direction;
                if (_nextTile.Controller.GetColorBall() != null)
                {
                    // A player already holding a colour picker cannot push a ball.
                    if (_playerController.HasColorPicker())
                    {
                        HandleCantMoveState(direction);
                        return;
                    }

                    TileVO nextNextTile = _boardController.GetNextTile(_nextTile, direction);

                    // Pushes the ball when the tile beyond it is active, holds no ball, and is
                    // Normal, Extra or flagged IsNormalTile. For example, a ball on the next tile
                    // with an empty active Normal tile after it is shot, and the player walks up
                    // behind it.
                    if (nextNextTile != null && nextNextTile.Controller.IsActive() &&
                        nextNextTile.Controller.GetColorBall() == null
                        && (nextNextTile.Type == TileType.Normal || nextNextTile.Type == TileType.Extra || nextNextTile.IsNormalTile) &&
                        !_playerController.HasColorPicker())
                    {
                        ShootTheBall();
                        _playerController.GoAndShoot(_nextTile, direction);
                    }
                    else if (nextNextTile != null
                             && nextNextTile.IsColorHole
                             && nextNextTile.Type == _nextTile.Controller.GetColorBall().Color)
                    {
                        ShootTheBall();
                        _playerController.GoAndShoot(_nextTile, direction);
                    }
                    else
                    {
                        HandleCantMoveState(direction);
                    }
                }
                    //pick up color picker
                else if (neighborTile.IsColorPicker)
                {
                    // Only one colour picker can be held. Moving to pick one disables the hint
                    // button and stops its glow.
                    if (!_playerController.HasColorPicker())
                    {
                        if (HintButton.interactable)
                        {
                            _hintButtonWasClicked = false;
                            SetHintButtonActive(false);
                            HintGlowController.StopAnimation();
                        }

                        // Picks up only when the landing tile is the adjacent picker tile itself.
                        // Otherwise the player just walks to _nextTile.
                        if (_nextTile == neighborTile)
                        {
                            _playerController.PickColorPicker(_nextTile.Controller.GetColorPicker(), _nextTile,
                                direction);
                        }
                        else
                        {
                            _playerController.GoToNextTile(_nextTile, direction);
                        }
                    }
                    else
                    {
                        HandleCantMoveState(direction);
                    }
                }
                else if (neighborTile.Type == TileType.Exit && !_boardController.IsPuzzleSolved)
                {
                    HandleCantMoveState(direction);
                }
                else if (_nextTile.IsColorHole && _nextTile.Type == _playerController.GetColor())
                {
                    _playerController.PutColorPickerToPosition(_nextTile, direction);
                }
                else if (_nextTile.Type == TileType.Exit)
                {
                    if (_boardController.IsPuzzleSolved)
                    {
                        if (HintButton.interactable)
                        {
                            _hintButtonWasClicked = false;
                            SetHintButtonActive(false);
                            HintGlowController.StopAnimation();
                        }

                        _playerController.GoToNextTile(_nextTile, direction);
                        _isLevelPassed = true;
                    }
                    else
                    {
                        HandleCantMoveState(direction);
                    }
                }
                else
                {
                    if (HintButton.interactable)
                    {
                        _hintButtonWasClicked = false;
                        SetHintButtonActive(false);
                        HintGlowController.StopAnimation();
                    }

                    // Any other move presses the destination tile's button before walking onto it.
                    _nextTile.Controller.PressButton();


                    _playerController.GoToNextTile(_nextTile, direction);
                }
            }
            else
            {
                HandleCantMoveState(direction);
            }
        }

        /// <summary>
        /// Marks the ball as the board's current ball and shoots it in _lastDirection. The result,
        /// true when the ball is shot into a hole, blocks undo for this move.
        /// </summary>
        private void ShootTheBall()
        {
            _boardController.SetCurrentColorBall(_nextTile.Controller.GetColorBall());
            _isShotInHole = _boardController.ShootColorBall(_nextTile, _lastDirection);
        }

        /// <summary>
        /// A refused swipe plays the no-move sound and animation, then goes on to the queue, so a
        /// bad swipe does not stall the moves queued after it.
        /// </summary>
        private void HandleCantMoveState(SwipeDirection direction)
        {
            if (_isSoundEnabled)
            {
                _audioSource.PlayOneShot(NoMoveSound);
            }

            _playerController.PlayCantMoveAnimation(direction);

            ExecuteNextCommandIfPossible();
        }

        /// <summary>
        /// Called after every completed step. On a normal move it resets the undo streak and
        /// handles tutorial, loss and stuck checks. During undo it keeps stepping back while the
        /// tile reached is a slide, and clears _isUndo only when it lands on another type.
        /// </summary>
        private void PlayerMovedListener(BoardCoordinate boardCoordinate)
        {
            if (!_isUndo)
            {
                _undoCounter = 0;
                // The restart button loses its dimmed tint after the first forward move.
                RestartButton.GetComponent<Image>().color = Color.white;

                if (_isLevelPassed)
                {
                    FinishLevel();
                }
                else
                {
                    if (PlayerMoveListener != null)
                    {
                        PlayerMoveListener();
                    }

                    // Intro tutorial prompts the next swipe at fixed board step counts: Up at 2,
                    // Left at 5, Down at 8.
                    if (_userData.IsIntroLevelPassed == 0)
                    {
                        _tutorialController.Stop();
                        if (_boardController.StepNumber == 2)
                        {
                            _tutorialController.Activate(SwipeDirection.Up);
                        }
                        else if (_boardController.StepNumber == 5)
                        {
                            _tutorialController.Activate(SwipeDirection.Left);
                        }
                        else if (_boardController.StepNumber == 8)
                        {
                            _tutorialController.Activate(SwipeDirection.Down);
                        }
                    }

                    // Landing on a colour hole is a loss. The lose animation's completion calls
                    // RestartListener through the subscription in AddListeners.
                    if (_nextTile.IsColorHole)
                    {
                        if (LevelFailedListener != null)
                        {
                            LevelFailedListener();
                        }

                        if (_isSoundEnabled)
                        {
                            _audioSource.PlayOneShot(LoseSound);
                        }

                        _analyticsController.SendLevelLoseEvent(
                            _userData.IsChristmasMap ? _userData.SelectedChristmasLevel : _userData.SelectedLevel,
                            _userData.IsChristmasMap);


                        _playerController.PlayLoseAnimation();
                    }
                    else
                    {
                        // The landing tile becomes the board's current tile before the neighbour
                        // and stuck checks, which read it.
                        _boardController.SetCurrentTile(_nextTile, true, false);


                        SwipeDirection direction;
                        // When a colour ball is adjacent, the player takes a pose facing it.
                        if (_boardController.CheckForNeighbourColorBall(out direction))
                        {
                            _playerController.SetStick(direction);
                        }

                        // When no move is possible, the restart button glows.
                        // PreviousTileActivatedListener and RestartListener stop the glow.
                        if (!_boardController.IsAvailableToMove(_playerController.HasColorPicker()))
                        {
                            RestartGlowController.StartAnimation();
                        }


                        ExecuteNextCommandIfPossible();
                    }

                    if (GameActionListener != null)
                    {
                        GameActionListener();
                    }
                }
            }
            else
            {
                // Undo step: the tile just reached is committed in undo mode.
                _boardController.SetCurrentTile(_nextTile, false, true);
                if (_boardController.GetCurrentTile().Type == TileType.Slide)
                {
                    // Standing on a slide tile, the step back continues to the previous tile, so a
                    // whole slide is reversed by one undo press. Each further step lands back
                    // here.
                    SwipeDirection direction = _boardController.GetDirectionByTiles(_boardController.GetCurrentTile(),
                        _boardController.GetPreviousTile());
                    _nextTile = _boardController.GetPreviousTile();
                    _playerController.Undo(_nextTile, direction, _boardController.GetCurrentTile());
                }
                else
                {
                    // Undo ends on the first non-slide tile. Since _undoCounter is now 1, the
                    // queue-empty path of ExecuteNextCommandIfPossible leaves the undo button
                    // disabled.
                    _isUndo = false;
                    ExecuteNextCommandIfPossible();
                }
            }
        }

        /// <summary>
        /// Does nothing unless the board reports undo as available. The first use also dismisses
        /// the undo introduction and restores swipes. The walk back starts in
        /// PreviousTileActivatedListener when the board raises that event.
        /// </summary>
        public void UndoButtonListener()
        {
            if (_boardController.UndoIsAvailable())
            {
                _userData.IsUndoIndroduce = true;
                if (_undoBlocker.gameObject.activeSelf)
                {
                    _undoBlocker.gameObject.SetActive(false);
                    AddGestureListener();
                    UndoGlowController.StopAnimation();
                }

                _commands.Clear();
                _isUndo = true;
                _boardController.Undo();
                _undoCounter++;
                UndoButton.interactable = false;
                RestartButton.interactable = false;
                _playerController.SetIsMoving(true);
            }
        }

        /// <summary>
        /// Walks the player from the current tile back to the board's previous tile. When both
        /// tiles are teleports, it replays the teleport effect instead, and TeleportDelayCoroutine
        /// continues the undo because _isUndo is set.
        /// </summary>
        private void PreviousTileActivatedListener()
        {
            RestartGlowController.StopAnimation();

            SwipeDirection direction = _boardController.GetDirectionByTiles(_boardController.GetCurrentTile(),
                _boardController.GetPreviousTile());
            _nextTile = _boardController.GetPreviousTile();

            if (_nextTile.Type == TileType.Teleport && _boardController.GetCurrentTile().Type == TileType.Teleport)
            {
                TeleportEventListener(_nextTile);
            }
            else
            {
                _playerController.Undo(_nextTile, direction, _boardController.GetCurrentTile());
            }
        }

        /// <summary>
        /// Mirrors AddListeners and the UserData subscriptions made in Awake. It runs before each
        /// scene load so the static GesturesController events drop their references to this
        /// controller.
        /// </summary>
        private void RemoveListeners()
        {
            GesturesController.SwipeListener -= AddMoveCommand;
            GesturesController.BackButtonListener -= BackToLevelSelectScene;

            _userData.HintsUpdated -= HintsUpdated;
            _userData.InterstitialClosedListener -= InterstitialClosedListener;
            _userData.LevelFailedListener -= CheckForCrossPromo;

            _playerController.PlayerMoveListener -= PlayerMovedListener;
            _playerController.LoseAnimationCompleteListener -= RestartListener;
            _playerController.PickAnimationCompleteListener -= ExecuteNextCommandIfPossible;
        }

        /// <summary> Invokes by clicking back button on Android,  resets the menu to its initial state </summary>
        public void BackToLevelSelectScene()
        {
            //If use bonus hints popup is shown
            if (_useHintPopup != null && _useHintPopup.gameObject.activeSelf)
            {
                GetBonusHintListener();

                return;
            }

            //If share popup is shown
            if (_levelEndScene != null && _levelEndScene.gameObject.activeSelf)
            {
                NextListener();
                return;
            }

            //Other popups
            if (_popupManager.IsPopupShown())
            {
                _popupManager.RemoveCurrentPopup();
                AddGestureListener();
                ButtonsPanel.SetActive(true);
                return;
            }

            RemoveListeners();
            // The loading overlay is shown first, and ChangeScreen switches scenes after 0.8 s.
            _popupManager.ShowLoadingScene(string.Empty);

            StartCoroutine(ChangeScreen());
        }

        /// <summary>
        /// Demo mode and an unpassed intro both go to IntroScene. All other cases go to the map for
        /// the current map type.
        /// </summary>
        public IEnumerator ChangeScreen()
        {
            yield return new WaitForSeconds(0.8f);
            if (_userData.IsDemo)
            {
                SceneManager.LoadSceneAsync("IntroScene");
            }
            else if (_userData.IsIntroLevelPassed == 0)
            {
                SceneManager.LoadSceneAsync("IntroScene");
            }
            else
            {
                GotoMapScene();
            }
        }

        /// <summary>
        /// After a hint was started, returning to the original path before the puzzle is solved
        /// makes the hint button usable again.
        /// </summary>
        public void PuzzleSolvedListener()
        {
            if (_boardController.IsOriginalPath() && !_boardController.IsPuzzleSolved && _hintButtonWasClicked)
            {
                SetHintButtonActive(true);
            }
        }

        //Invokes by clicking restart button, refade scene from black to normal state
        private IEnumerator FadeInScreen()
        {
            yield return new WaitForSeconds(1f);
            ResetBoardAndPlayer();
            _popupManager.StopLoadingScene();
            RequestHintUsage();
            yield return new WaitForSeconds(1f);
            if (_userData.IsIntroLevelPassed == 0)
            {
                _tutorialController.Activate(SwipeDirection.Right);
            }
        }

        /// <summary>
        /// The session counter only advances from level 3 up. A held colour picker is returned
        /// before RestoreLevel, because PutColorPickerBack reads the current and previous tiles
        /// that the restore replaces.
        /// </summary>
        private void ResetBoardAndPlayer()
        {
            if (_userData.SelectedLevel >= 3)
            {
                _currentSessionNumber++;
            }

            _undoCounter = 0;
            _isHintReceived = false;
            _isShotInHole = false;

            _hintButtonWasClicked = false;
            HintGlowController.StopAnimation();
            SetHintButtonActive(true);
            _isLevelPassed = false;

            _commands.Clear();
            if (_playerController.HasColorPicker())
            {
                PutColorPickerBack();
            }

            _playerController.SetIsMoving(false);

            _boardController.RestoreLevel();
            _playerController.StopAnimations();
            _playerController.Respawn(_boardController.GetCurrentTile());
            // If the respawn tile is a colour hole, the tile itself is reset as well.
            if (_boardController.GetCurrentTile().IsColorHole)
            {
                _boardController.GetCurrentTile().Controller.ResetTile();
            }

            // A restart is reported as a loss followed by a fresh start of the same level.
            _analyticsController.SendLevelLoseEvent(
                _userData.IsChristmasMap ? _userData.SelectedChristmasLevel : _userData.SelectedLevel,
                _userData.IsChristmasMap);
            _analyticsController.SendLevelStartEvent(
                _userData.IsChristmasMap ? _userData.SelectedChristmasLevel : _userData.SelectedLevel,
                _userData.IsChristmasMap);
        }

        //Restart button listener
        public void RestartListener()
        {
            if (_userData.IsIntroLevelPassed == 0)
            {
                _tutorialController.Stop();
            }

            _playerController.SetIsMoving(true);
            RestartButton.GetComponent<Image>().color = disabledRestartColor;
            RestartButton.interactable = false;
            SetUndoButtonActive(false);
            RestartGlowController.StopAnimation();
            _popupManager.ShowLoadingScene(string.Empty);
            StartCoroutine("FadeInScreen");
            _userData.IncrementLevelFailure();

            _analyticsController.SendLevelStartEvent(
                _userData.IsChristmasMap ? _userData.SelectedChristmasLevel : _userData.SelectedLevel,
                _userData.IsChristmasMap);
            _heyzapController.ShowRestartLevelInterstitialAd();
        }

        //Underline method change the color ball back on the top of the board
        private void PutColorPickerBack()
        {
            TileController tileController = null;

            //if player stands on the color picker
            if (_boardController.GetCurrentTile().IsColorPicker)
            {
                tileController = (TileController) _boardController.GetCurrentTile().Controller;
            }
                //previous tile is an active color picker
            else if (_boardController.GetPreviousTile().Obj.activeSelf && _boardController.GetPreviousTile().IsColorPicker
            )
            {
                tileController = (TileController) _boardController.GetPreviousTile().Controller;
            }

            if (tileController != null)
            {
                GameObject colorPicker = _playerController.GetColorPicker();
                colorPicker.transform.SetParent(tileController.transform);
                float duration = 0.5f;
                colorPicker.transform.DOMove(tileController.ColorPickerPlaceholder.transform.position, duration);
                colorPicker.transform.DORotate(Vector3.zero, duration);
            }
        }

        //go to level select scene button listener
        public void HomeButtonListener()
        {
            RemoveListeners();
            SceneManager.LoadSceneAsync("IntroScene");
        }

        public void HintCloseButtonListener()
        {
            CloseHintPopup();
            SetHintButtonActive(true);
        }

        /// <summary>
        /// Acts only while a popup is shown, and removes whatever popup is current. It also
        /// restores the button panel and swipe input.
        /// </summary>
        private void CloseHintPopup()
        {
            if (_popupManager.IsPopupShown())
            {
                ButtonsPanel.SetActive(true);
                _popupManager.RemoveCurrentPopup();
                AddGestureListener();
            }
        }

        /// <summary>
        /// If the ad cannot be shown, the hint popup closes. Otherwise VideoWatchedListener runs as
        /// the ad's callback.
        /// </summary>
        public void WatchVideoListener()
        {
            if (!_heyzapController.ShowIncentivizedAd(VideoWatchedListener))
            {
                CloseHintPopup();
            }
        }

        /// <summary>
        /// The first click after bonus hints removes the blocker, retakes the screenshot and
        /// restores swipes. With zero hints it opens the hint popup and suspends swipes. Otherwise
        /// it spends one hint and resets the session counter, so the glow cycle starts over.
        /// </summary>
        public void HintButtonClickListener()
        {
            HintGlowController.StopAnimation();
            if (_hintBlocker.gameObject.activeSelf)
            {
                _hintBlocker.gameObject.SetActive(false);
                StartCoroutine(TakeScreenshot());
                AddGestureListener();
            }

            if (_userData.HintsAvailable == 0)
            {
                ButtonsPanel.SetActive(false);
                _popupManager.ShowPopup(_hintPopup.gameObject);
                // Popup listeners are added each time the popup opens.
                _hintPopup.CloseListener += HintCloseButtonListener;
                _hintPopup.WatchListener += WatchVideoListener;

                GesturesController.SwipeListener -= AddMoveCommand;
            }
            else
            {
                StartHint();
                _userData.HintsAvailable--;
                _hintsAvailableText.text = _userData.HintsAvailable.ToString();
                _currentSessionNumber = 0;
                _analyticsController.SendHintNormalUsedEvent(_userData.SelectedLevel, _userData.IsChristmasMap);
            }
        }

        /// <summary>
        /// UserData raises this with the new count. An open hint popup is closed, because there are
        /// now hints to spend.
        /// </summary>
        public void HintsUpdated(int hintsAvailable)
        {
            _hintsAvailableText.text = hintsAvailable.ToString();
            if (_hintPopup.gameObject.activeSelf)
            {
                CloseHintPopup();
            }
        }

        /// <summary>
        /// Marks the hint as used for PuzzleSolvedListener, disables the button, closes any open
        /// popup, and asks the board to show the hint.
        /// </summary>
        private void StartHint()
        {
            _hintButtonWasClicked = true;
            SetHintButtonActive(false);

            CloseHintPopup();

            _boardController.ActivateHint();

            if (_isSoundEnabled)
            {
                _audioSource.PlayOneShot(HintSound);
            }

            if (HintUsedListener != null)
            {
                HintUsedListener();
            }
        }


        /// <summary>
        /// Grants one hint for a watched video. The notification offer appears only until it has
        /// been answered once.
        /// </summary>
        public void VideoWatchedListener()
        {
            _userData.HintsAvailable++;
            CloseHintPopup();

            if (!_userData.IsNotifyPopupShown)
            {
                _popupManager.ShowPopup(_notifyPopup.gameObject);
                _notifyPopup.CloseListener += CloseNotifyPopup;
                _notifyPopup.NotifyListener += NotifyListener;
                GesturesController.SwipeListener -= AddMoveCommand;
            }

            if (_userData.IsNotifyEnabled)
            {
                _nativesController.SetupVideoAvailableNotification();
            }

            _analyticsController.SendHintVideoUsedEvent(_userData.SelectedLevel, _userData.IsChristmasMap);
        }

        /// <summary>
        /// Accepting the offer enables notifications and schedules one. Both this and
        /// CloseNotifyPopup mark the popup as shown so it is not offered again.
        /// </summary>
        private void NotifyListener()
        {
            AddGestureListener();
            _userData.IsNotifyPopupShown = true;
            _popupManager.RemoveCurrentPopup();
            _userData.IsNotifyEnabled = true;
            _nativesController.SetupVideoAvailableNotification();
            _analyticsController.SendNotifyEvent(true);
        }

        private void CloseNotifyPopup()
        {
            AddGestureListener();
            _userData.IsNotifyPopupShown = true;
            _popupManager.RemoveCurrentPopup();
            _analyticsController.SendNotifyEvent(false);
        }

        /// <summary>
        /// The hint button can only be enabled on the Christmas map or from SelectedLevel 3. For
        /// example, at level 2 it stays disabled and dimmed even when active is true.
        /// </summary>
        private void SetHintButtonActive(bool active)
        {
            if (_userData.IsChristmasMap || _userData.SelectedLevel >= 3)
            {
                if (active)
                {
                    HintButton.interactable = true;
                    _hintsAvailableText.color = Color.white;
                }
                else
                {
                    HintButton.interactable = false;
                    _hintsAvailableText.color = disabledRestartColor;
                }
            }
            else
            {
                HintButton.interactable = false;
                _hintsAvailableText.color = disabledRestartColor;
            }
        }

        /// <summary>
        /// Undo is enabled only if all of these hold: the board allows it, no ball was shot into a
        /// hole this move, fewer than MAX_UNDO_IN_SEQUENCE undos are in a row, and the level is 3
        /// or more, or demo, or Christmas.
        /// </summary>
        private void SetUndoButtonActive(bool active)
        {
            if (active)
            {
                if (_boardController.UndoIsAvailable() && !_isShotInHole && _undoCounter < MAX_UNDO_IN_SEQUENCE)
                {
                    if (_userData.SelectedLevel >= 3 || _userData.IsDemo || _userData.IsChristmasMap)
                    {
                        UndoButton.interactable = true;
                    }
                    else
                    {
                        UndoButton.interactable = false;
                    }
                }
                else
                {
                    UndoButton.interactable = false;
                }
            }
            else
            {
                UndoButton.interactable = false;
            }
        }

        /// <summary>
        /// Offers hints when the player is stuck. Using them goes through UseHintsListener, and
        /// swipes stay suspended until the popup closes.
        /// </summary>
        private void ShowStuckPopup()
        {
            _popupManager.ShowPopup(_stuckPopup.gameObject);
            _stuckPopup.UseListener += UseHintsListener;
            _stuckPopup.CloseListener += CloseStuckPopup;

            GesturesController.SwipeListener -= AddMoveCommand;
        }

        /// <summary>
        /// Closes the popup and restores swipes before calling HintButtonClickListener, which may
        /// suspend them again to show the hint popup.
        /// </summary>
        private void UseHintsListener()
        {
            _popupManager.RemoveCurrentPopup();
            AddGestureListener();
            HintButtonClickListener();
        }

        public void CloseStuckPopup()
        {
            _popupManager.RemoveCurrentPopup();
            AddGestureListener();
        }

        /// <summary>
        /// Either choice in the rate popup leads on to the share popup.
        /// </summary>
        private void ShowRatePopup()
        {
            _popupManager.ShowPopup(_ratePopup.gameObject);
            _ratePopup.LaterListener += CloseRatePopup;
            _ratePopup.RateListener += RateListener;
            ButtonsPanel.SetActive(false);
        }

        /// <summary>
        /// Marks the game as rated so CheckIfRatePopupShouldBeShown always returns false from then
        /// on. The second analytics argument is false here and true for "later".
        /// </summary>
        private void RateListener()
        {
            _userData.IsRated = true;
            _popupManager.RemoveCurrentPopup();
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.puzzlegame");
            ShowSharePopup();
            _analyticsController.SendRateEvent(_userData.SelectedLevel, false);
        }

        private void CloseRatePopup()
        {
            _popupManager.RemoveCurrentPopup();
            ShowSharePopup();
            _analyticsController.SendRateEvent(_userData.SelectedLevel, true);
        }

        /// <summary>
        /// Raised by the board when the level ends. Standard levels below 4 skip the popups and
        /// advance directly. Otherwise a rate popup may come first, then the share popup.
        /// </summary>
        public void LevelCompleteListener()
        {
            if (!_userData.IsChristmasMap && _userData.SelectedLevel < 4)
            {
                NextListener();
            }
            else if (CheckIfRatePopupShouldBeShown())
            {
                ShowRatePopup();
            }
            else
            {
                ShowSharePopup();
            }
        }

        /// <summary>
        /// Each milestone level, 10, 20 or 100, can trigger the popup once. For example, finishing
        /// level 20 the first time sets IsRateShown20 and returns true, and finishing it again
        /// returns false.
        /// </summary>
        private bool CheckIfRatePopupShouldBeShown()
        {
            if (_userData.IsRated)
            {
                return false;
            }

            if (!_userData.IsRateShown10 && _userData.SelectedLevel == 10)
            {
                _userData.IsRateShown10 = true;
                return true;
            }

            if (!_userData.IsRateShown20 && _userData.SelectedLevel == 20)
            {
                _userData.IsRateShown20 = true;
                return true;
            }

            if (!_userData.IsRateShown100 && _userData.SelectedLevel == 100)
            {
                _userData.IsRateShown100 = true;
                return true;
            }

            return false;
        }

        /// <summary> Shows up level complete and stop the game, setup motherBall position if is is a last level </summary>
        private void ShowSharePopup()
        {
            Save();
            _popupManager.ShowPopup(_levelEndScene.gameObject);

            _levelEndScene.Spin();
            _levelEndScene.NextListener += NextListener;
            _levelEndScene.ShareListener += ShareListener;
            ButtonsPanel.SetActive(false);
        }

        /// <summary> Respawn the player on a new level, updates the tile background, choose the next music's mood </summary>
        private void NextListener()
        {
            _popupManager.RemoveCurrentPopup();
            _playerController.transform.parent = null;
            _playerController.transform.position -=
                new Vector3(0, _playerController.transform.position.y, 0); //setting player on zero height
            if (!_userData.IsChristmasMap)
            {
                if (_userData.SelectedLevel >= 3 && !_userData.IsGamePassed)
                {
                    string levelTitle = _levelController.GetLevelTitle();
                    // SelectedLevel was already advanced in FinishLevel, so a multiple of 20 here
                    // means FadeOutLevelScene will go to the map, and the title is left blank.
                    // Otherwise the title reads prefix, then SelectedLevel + 1, then the level
                    // title.
                    if (levelTitle == null || _userData.SelectedLevel%20 == 0)
                    {
                        _popupManager.ShowLoadingScene(string.Empty);
                    }
                    else
                    {
                        _popupManager.ShowLoadingScene(_levelPrefix + (_userData.SelectedLevel + 1) + levelTitle);
                    }
                }
                else if (_userData.IsGamePassed)
                {
                    // Once the game is passed, this goes straight to the map without the
                    // level-passed event, analytics or ad.
                    GotoMapScene();
                    return;
                }
            }

            Debug.Log("FadeOutLevelScene");
            StartCoroutine(FadeOutLevelScene());

            if (LevelPassedListener != null)
            {
                Debug.Log("LevelPassedListener dispatch");
                LevelPassedListener(
                    _boardController.IsOriginalPath(),
                    _boardController.IsBoardClean(),
                    _boardController.GetTotalPuzzlesNumber());
            }

            _analyticsController.SendLevelWinEvent(
                _userData.IsChristmasMap ? _userData.SelectedChristmasLevel : _userData.SelectedLevel,
                _userData.IsChristmasMap);

            _heyzapController.ShowNextLevelInterstitialAd();
        }

        /// <summary> Lifts the exit tile, updates the level progress and shows the loading scene </summary>
        private void FinishLevel()
        {
            _commands.Clear();

            if (_nextTile != null)
            {
                _boardController.SetCurrentTile(_nextTile, false, false);
            }

            if (_boardController.GetCurrentTile() != null)
            {
                _playerController.transform.SetParent(_boardController.GetCurrentTile().Obj.transform, true);
            }

            ButtonsPanel.SetActive(false);
            SetUndoButtonActive(false);
            if (_tutorialController != null)
            {
                _tutorialController.Destroy();
                _tutorialController = null;
            }

            MapButton.interactable = false;
            HomeButton.interactable = false;
            RestartButton.interactable = false;

            if (_isSoundEnabled)
            {
                _audioSource.PlayOneShot(ElevatorSound);
            }

            _boardController.LiftExitTile();

            if (_isHintReceived)
            {
                _userData.SetBoardHintReceived();
            }

            if (_userData.IsIntroLevelPassed == 0)
            {
                // Finishing the intro only marks it passed. SelectedLevel is not advanced.
                _userData.IsIntroLevelPassed = 1;
            }
            else if (_userData.IsChristmasMap)
            {
                if (!_levelController.IsLastLevel)
                {
                    Debug.Log("IsNotLastLevel");
                    // A Christmas level that is not the last one advances the selected level, and
                    // raises LastChristmasLevel when the new level is beyond it.
                    _userData.SelectedChristmasLevel++;
                    if (_userData.LastChristmasLevel < _userData.SelectedChristmasLevel)
                    {
                        _userData.LastChristmasLevel = _userData.SelectedChristmasLevel;
                    }
                }
                else
                {
                    Debug.Log("IsLastLevel");
                    _userData.IsChristmasPackPassed = true;
                }
            }
            else
            {
                // Finishing the last standard level marks the game passed and returns before the
                // loading title below.
                if (_levelController.IsLastLevel)
                {
                    _userData.IsGamePassed = true;
                    _popupManager.ShowLoadingScene(string.Empty, 0.5f);
                    return;
                }
                else
                {
                    // For example, with SelectedLevel 7 and LastLevel 7, both become 8 and the
                    // unlock is reported through TrackAction. Replaying level 2 with LastLevel 9
                    // gives SelectedLevel 3 and leaves LastLevel unchanged.
                    _userData.SelectedLevel++;
                    if (_userData.LastLevel < _userData.SelectedLevel)
                    {
                        _userData.LastLevel = _userData.SelectedLevel;
                        Debug.Log("UnlockLevel");
                        _wizzoController.TrackAction(Wizzo.ACTION.LEVELCOMPLETE);
                    }
                }
            }

            var loadingTitle = string.Empty;
            if (!_userData.IsChristmasMap)
            {
                // Only standard levels below 3 get a numbered title. Every other case shows an
                // empty title for 1.3 s.
                if (_userData.SelectedLevel < 3)
                {
                    loadingTitle = _levelPrefix + (_userData.SelectedLevel + 1);
                    if (_userData.IsIntroLevelPassed == 0)
                    {
                        loadingTitle = string.Empty;
                    }

                    _popupManager.ShowLoadingScene(loadingTitle, 1.3f);
                }
                else
                {
                    _popupManager.ShowLoadingScene(loadingTitle, 1.3f);
                }
            }
            else
            {
                _popupManager.ShowLoadingScene(string.Empty, 1.3f);
            }
        }

        /// <summary>
        /// Listeners are removed before loading. Invoke calls this method by its name from
        /// ChristmasPackListener, so renaming it breaks that call.
        /// </summary>
        private void GotoMapScene()
        {
            RemoveListeners();
            if (_userData.IsChristmasMap)
            {
                SceneManager.LoadSceneAsync("ChristmasMapScene");
            }
            else
            {
                SceneManager.LoadSceneAsync("MapScene");
            }
        }

        /// <summary> Fade out the level scene and restore motherBall back to zero position, sets for motherBall idle animation </summary>
        public IEnumerator FadeOutLevelScene()
        {
            Debug.Log("FadeOutLevelScene");
            yield return new WaitForSeconds(1f); // to compensate level complete popup fadeOut

            _playerController.transform.parent = null;
            _playerController.transform.position -= new Vector3(0f, _playerController.transform.position.y, 0f);

            _playerController.PlayIdleAnimation();
            ButtonsPanel.SetActive(true);
            if (!_userData.IsChristmasMap)
            {
                if (_userData.SelectedLevel % 20 == 0 && !_userData.IsDemo)
                {
                    RemoveListeners();
                    if (_userData.IsDemo)
                    {
                        SceneManager.LoadSceneAsync("IntroScene");
                    }
                    else
                    {
                        GotoMapScene();
                    }
                }
                else if (_userData.SelectedLevel < _levelController.TotalLevels)
                {
                    GoToNextLevel();
                }
            }
            else
            {
                // On the Christmas map, a non-premium, non-deprecated player who has just reached
                // the level after the last free one is sent to the map, as is anyone who finished
                // the pack.
                if (!_userData.IsPremium && _userData.LastChristmasLevel ==
                    UserData.LAST_FREE_CHRISTMAS_LEVEL_NUMBER + 1 && !_userData.IsDeprecated)
                {
                    GotoMapScene();
                }
                else if (_userData.IsChristmasPackPassed)
                {
                    GotoMapScene();
                }
                else
                {
                    GoToNextLevel();
                }
            }
        }

        /// <summary>
        /// Rebuilds the scene in place for the new SelectedLevel and faces the player at 270
        /// degrees of yaw. Then it shows any one-time popup before lifting the loading overlay.
        /// </summary>
        private void GoToNextLevel()
        {
            _commands.Clear();
            Destroy(_houses);

            CreateBoard(_levelController.GetCurrentLevel());
            CreateHouses();
            _playerController.SetIsMoving(true);
            _playerController.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0f, 270, 0f));

            // On the first arrival at level 3, outside demo mode, the bonus-hint popup grants
            // InitialHintsCount hints.
            if (_userData.SelectedLevel == 3 && !_userData.GotBonusHint && !_userData.IsDemo)
            {
                _freeHintsAmount = _userData.InitialHintsCount;

                ButtonsPanel.SetActive(false);
                _popupManager.ShowPopup(_useHintPopup.gameObject);
                _useHintPopup.SetHintsAmount(_freeHintsAmount);
                _useHintPopup.UseListener += GetBonusHintListener;
                GesturesController.SwipeListener -= AddMoveCommand;
            }

            // The Christmas pack offer appears once, at the level set by
            // UserData.CHRISTMAS_POPUP_LEVEL.
            if (!_userData.IsChristmasPopupShown && _userData.SelectedLevel == UserData.CHRISTMAS_POPUP_LEVEL)
            {
                GesturesController.SwipeListener -= AddMoveCommand;
                _userData.IsChristmasPopupShown = true;
                _popupManager.ShowChristmasPopup();
                _popupManager.ChristmasPackListener += ChristmasPackListener;
            }

            _popupManager.StopLoadingScene();
        }

        /// <summary>
        /// Debug shortcut that finishes the level without making the exit move.
        /// </summary>
        public void SimulateLevelWin()
        {
            FinishLevel();
        }

        /// <summary>
        /// Switches UserData to the Christmas map and loads it after 1 s through Invoke.
        /// </summary>
        private void ChristmasPackListener()
        {
            _popupManager.ShowLoadingScene("Christmas Pack");
            _userData.IsChristmasMap = true;
            Invoke("GotoMapScene", 1f);
        }

        /// <summary>
        /// Called from the bonus popup or the back button. HintsAvailable is set to the bonus
        /// amount, not added to it. Swipes stay off behind the hint blocker until
        /// HintButtonClickListener removes it.
        /// </summary>
        public void GetBonusHintListener()
        {
            ButtonsPanel.SetActive(true);

            if (_popupManager.IsPopupShown())
            {
                _popupManager.RemoveCurrentPopup();
            }

            // The bulb tweens to the hint button's anchored position, and RemoveBulbImage runs
            // when the tween completes.
            _useHintPopup.TweenBulb(RemoveBulbImage,
                HintButton.GetComponent<RectTransform>().anchoredPosition, HintButton.transform.parent);
            _userData.GotBonusHint = true;
            _userData.HintsAvailable = _freeHintsAmount;
            SetHintButtonActive(true);
            _hintsAvailableText.text = _userData.HintsAvailable.ToString();
            _hintBlocker.gameObject.SetActive(true);
        }

        /// <summary>
        /// Tween callback: hides the flying bulb, enables the hint button and starts its glow to
        /// draw the first click.
        /// </summary>
        public void RemoveBulbImage()
        {
            _useHintPopup.BulbImage.gameObject.SetActive(false);
            SetHintButtonActive(true);
            HintGlowController.StartAnimation();
        }

        /// <summary>
        /// Raised by the board, or called from PreviousTileActivatedListener during undo. It marks
        /// the player busy and plays the departure effect, and TeleportDelayCoroutine completes the
        /// jump.
        /// </summary>
        public void TeleportEventListener(TileVO tile)
        {
            _playerController.SetIsMoving(true);
            // Deactivating and reactivating the particle object restarts the effect at the new
            // position, even if it is still playing.
            TeleportParticle.SetActive(false);
            TeleportParticle.transform.position = _playerController.transform.position + new Vector3(0, 0.6f, 0);
            TeleportParticle.SetActive(true);

            foreach (var particle in TeleportParticle.GetComponentsInChildren<ParticleSystem>())
            {
                particle.Play();
            }

            StartCoroutine(TeleportDelayCoroutine(tile));

            if (_isSoundEnabled)
            {
                _audioSource.PlayOneShot(TeleportSound);
            }
        }

        /// <summary>
        /// Shrinks the player over 0.2 s and waits 0.3 s. It then plays the arrival effect at the
        /// target tile and restores the player there at full scale. During undo it commits the tile
        /// and keeps walking back. Otherwise it commits the tile, frees the player and resumes the
        /// queue.
        /// </summary>
        private IEnumerator TeleportDelayCoroutine(TileVO tile)
        {
            _playerController.transform.DOScale(0f, 0.2f);

            yield return new WaitForSeconds(0.3f);

            if (_isSoundEnabled)
            {
                _audioSource.PlayOneShot(TeleportSound);
            }

            TeleportParticle.SetActive(false);
            TeleportParticle.transform.position = tile.Obj.transform.position + new Vector3(0, 0.6f, 0);
            TeleportParticle.SetActive(true);

            foreach (var particle in TeleportParticle.GetComponentsInChildren<ParticleSystem>())
            {
                particle.Play();
            }

            _playerController.transform.DOScale(1f, 0.2f);
            _playerController.PlayIdleAnimation();
            _playerController.UpdatePosition(tile);

            if (_isUndo)
            {
                _boardController.SetCurrentTile(tile, false, true);
                SwipeDirection direction = _boardController.GetDirectionByTiles(_boardController.GetCurrentTile(),
                    _boardController.GetPreviousTile());
                _nextTile = _boardController.GetPreviousTile();
                _playerController.Undo(_nextTile, direction, _boardController.GetCurrentTile());
            }
            else
            {
                _boardController.SetCurrentTile(tile, false, false);
                _playerController.SetIsMoving(false);

                ExecuteNextCommandIfPossible();
            }
        }

        /// <summary>
        /// Puts the current command back at the front of the queue so the same swipe runs again
        /// before any later ones. For example, a Right swipe onto a slide re-runs Right, and this
        /// repeats while the board keeps raising the event.
        /// </summary>
        public void SlideListener()
        {
            _commands.Insert(0, _currentCommand);
            ExecuteNextCommandIfPossible();
        }

        public void RestoreBoardCompleteListener()
        {
        }

        public void DestroyLevelCompleteListener()
        {
        }

        //should call after levitating animation complete 
        public void StartTileAnimationFinished()
        {
            RequestHintUsage();
            if (!_useHintPopup.gameObject.activeSelf && !_newMechanics1Popup.gameObject.activeSelf && !_newMechanics2Popup.gameObject.activeSelf)
            {
                StartCoroutine(TakeScreenshot());
            }

            if (_userData.IsIntroLevelPassed == 0)
            {
                _tutorialController.Activate(SwipeDirection.Right);
            }

            if (!_useHintPopup.gameObject.activeSelf)
            {
                ButtonsPanel.SetActive(true);
            }

            MapButton.interactable = true;
            HomeButton.interactable = true;
            _playerController.SetIsMoving(false);
            _playerController.transform.parent = null;
        }

        /// <summary>
        /// Glows the hint button at restart counts 3, 7, 11 and so on, but only if hints are
        /// available.
        /// </summary>
        private void RequestHintUsage()
        {
            if (_currentSessionNumber%4 == 3 && _userData.HintsAvailable != 0)
            {
                HintGlowController.StartAnimation();
            }
        }

        /// <summary>
        /// Waits 0.01 s, then renders the main camera into a new 640 by 640 texture with a 24-bit
        /// depth buffer. The buttons and player are hidden during the render so the image shows
        /// only the board.
        /// </summary>
        private IEnumerator TakeScreenshot()
        {
            int width = 640;
            int height = 640;


            yield return new WaitForSeconds(0.01f);
            if (currentRT != null)
            {
                Destroy(currentRT);
            }
            currentRT = new RenderTexture(width, height, 24);
            ButtonsPanel.SetActive(false);
            _playerController.gameObject.SetActive(false);
            Camera.main.targetTexture = currentRT;
            Camera.main.Render();
            Camera.main.targetTexture = null;
            _playerController.gameObject.SetActive(true);
            ButtonsPanel.SetActive(true);
        }

        /// <summary>
        /// Must run after TakeScreenshot has filled currentRT. It reads that texture into an RGB24
        /// Texture2D of the same 640 by 640 size for the level-end popup.
        /// </summary>
        private void Save()
        {
            var width = 640;
            var height = 640;
            var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            RenderTexture.active = currentRT;
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();
            _levelEndScene.SetTexture(tex);
        }

        public void ShareListener()
        {
            _analyticsController.SendShareEvent(_userData.SelectedLevel, _userData.IsChristmasMap);
            if (NativeShareListener != null)
            {
                NativeShareListener();
            }
        }

        /// <summary>
        /// When UserData reports the value 10 or 25, a deprecated user is offered the remove-ads
        /// popup, and swipes stay suspended until it closes.
        /// </summary>
        public void InterstitialClosedListener(int amount)
        {
            if (amount == 10 || amount == 25)
            {
                if (_userData.IsDeprecated)
                {
                    _popupManager.ShowPopup(_removeAdsPopup.gameObject);
                    _removeAdsPopup.RemoveAdsListener += RemoveAdsListener;
                    _removeAdsPopup.CloseListener += CloseSimplePopup;
                    GesturesController.SwipeListener -= AddMoveCommand;
                }
            }
        }

        /// <summary>
        /// Closes the popup, starts the remove-ads purchase and restores swipe input.
        /// </summary>
        public void RemoveAdsListener()
        {
            _popupManager.RemoveCurrentPopup();
            _storeController.BuyRemoveAdsProduct(false);
            AddGestureListener();
        }

        /// <summary>
        /// Shared close handler for the pick-up popup and the remove-ads popup, and it restores
        /// swipe input.
        /// </summary>
        public void CloseSimplePopup()
        {
            _popupManager.RemoveCurrentPopup();
            AddGestureListener();
        }

        //--- End of advertising stuff ---

        public void CheckForCrossPromo(int amount)
        {
            if (amount == 10 || amount == 20 || amount == 30)
            {
                if (!_userData.IsPromoClicked)
                {
                    _popupManager.ShowCrossPromo();
                }
            }
        }

        /// <summary>
        /// Removing before adding keeps AddMoveCommand subscribed exactly once, however often this
        /// is called. Removing a handler that is not subscribed does nothing.
        /// </summary>
        private void AddGestureListener()
        {
            GesturesController.SwipeListener -= AddMoveCommand;
            GesturesController.SwipeListener += AddMoveCommand;
        }
    }
}
