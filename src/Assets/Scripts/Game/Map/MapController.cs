/*
 * Drives the level-select map scene. Awake parses the palette and the JSON layout from LevelMap.
 * Start builds one tile object per layout entry, numbers the tiles by walking the solution chain
 * from the start tile, and places the player. Tile clicks go to LevelClickedListener, which checks
 * popups, scrolling, premium status and unlock progress, then either starts the current level or
 * teleports the player to the chosen tile before loading the game scene. When IsScrolable is set,
 * Update turns horizontal touch drags into eased scrolling of the level and poster containers and
 * re-tints the lighting by scroll position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Game;
using Assets.Scripts.Game.VO;
using Assets.Scripts.Utils;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Map
{
	public class MapController : MonoBehaviour
	{
		public MapTileController ChristmasTile;
		public GameObject TilePrefab;
		public GameObject ExitTilePrefab;
		public GameObject TeleportParticle;
		public TextAsset LevelMap;
		public PlayerController Player;
		public CameraControl CameraTarget;

		/// <summary>
		/// BuildMap tints these COLOR_DISABLED from index _lastUnlockedLevel / 20 + 1 up to index
		/// 4, so five entries are expected.
		/// </summary>
		public GameObject[] Posters = new GameObject[5];

		protected LevelController _levelController;
		protected PopupManager _popupManager;
		protected AudioSource _audioSource;
		protected UserData _userData;

		/// <summary>
		/// CreateTile fills this in layout order, then BuildMap overwrites it so that index i holds
		/// the tile with LevelNumber i. PremiumPurchasedListener and LevelClickedListener index it
		/// by level number.
		/// </summary>
		public List<TileVO> _tiles;
		/// <summary>
		/// Maps tile Id to tile and is used to follow NextSolutionTileVOList links. Ids must be
		/// unique because CreateTile uses Add.
		/// </summary>
		public Dictionary<int, TileVO> _levelTileMap;
		protected LevelVO _levelVO;
		protected TileVO _startTile;
		private int _timer;

		private Vector3 _mousePosition;
		private Vector3 _targetPosition;
		private Vector3 _targetPosterPosition;
		/// <summary>
		/// Set when a level start, teleport, Christmas switch, finish walk or Christmas return
		/// begins. It blocks further clicks and stops Update from easing the map.
		/// </summary>
		private bool _isLevelSelected = false;

		// Backgournd color variables
		private static Color COLOR_START_DIRECTIONAL;
		private static Color COLOR_START_AMBIENT;
		private static Color COLOR_START_BACKGROUND;
		private static Color COLOR_START_FOG;

		private static Color COLOR_MIDDLE_DIRECTIONAL;
		private static Color COLOR_MIDDLE_AMBIENT;
		private static Color COLOR_MIDDLE_BACKGROUND;
		private static Color COLOR_MIDDLE_FOG;

		private static Color COLOR_END_DIRECTIONAL;
		private static Color COLOR_END_AMBIENT;
		private static Color COLOR_END_BACKGROUND;
		private static Color COLOR_END_FOG;

		private static Color COLOR_DISABLED;

		public Light DirectionalLight;
		public Image BackgoundImage;
		public SpriteRenderer FogImage;
		public GameObject LevelContainer;
		public GameObject PosterContainer;

		public AudioClip TeleportSound;

		/// <summary>
		/// Snapshot of UserData.LastLevel taken in Awake. It drives tile locking, poster tinting
		/// and exit tile progress.
		/// </summary>
		private int _lastUnlockedLevel;
		/// <summary>
		/// True while Update is still easing the map toward _targetPosition. LevelClickedListener
		/// ignores taps during that time.
		/// </summary>
		private bool _isScrolling;
		private TileVO _finishTileVO;
		public SimplePopup _christmasWarnPopup;

		/// <summary>
		/// When false, Update and UpdatePosition do nothing and BuildMap skips centering the map on
		/// the player.
		/// </summary>
		public bool IsScrolable;

		private void Awake()
		{
			// Palette for the three scroll stops and the disabled poster tint used by UpdateColors
			// and BuildMap, parsed into statics on each Awake.
			ColorUtility.TryParseHtmlString("#9B5677FF", out COLOR_START_DIRECTIONAL);
			ColorUtility.TryParseHtmlString("#C3D2FF", out COLOR_START_AMBIENT);
			ColorUtility.TryParseHtmlString("#70D5FFFF", out COLOR_START_BACKGROUND);
			ColorUtility.TryParseHtmlString("#125874FF", out COLOR_START_FOG);

			ColorUtility.TryParseHtmlString("#09FF85FF", out COLOR_MIDDLE_DIRECTIONAL);
			ColorUtility.TryParseHtmlString("#FBA267FF", out COLOR_MIDDLE_AMBIENT);
			ColorUtility.TryParseHtmlString("#65AC8CFF", out COLOR_MIDDLE_BACKGROUND);
			ColorUtility.TryParseHtmlString("#244539FF", out COLOR_MIDDLE_FOG);

			ColorUtility.TryParseHtmlString("#FFD529FF", out COLOR_END_DIRECTIONAL);
			ColorUtility.TryParseHtmlString("#FFC17FFF", out COLOR_END_AMBIENT);
			ColorUtility.TryParseHtmlString("#FFD885FF", out COLOR_END_BACKGROUND);
			ColorUtility.TryParseHtmlString("#703434FF", out COLOR_END_FOG);

			ColorUtility.TryParseHtmlString("#35353558", out COLOR_DISABLED);

			// These are resolved in Awake because Start uses them, and Unity runs every Awake in a
			// scene before any Start.
			_popupManager = FindObjectOfType<PopupManager>();
			_userData = FindObjectOfType<UserData>();
			_levelVO = JsonConvert.DeserializeObject<LevelVO>(LevelMap.text);
			_lastUnlockedLevel = _userData.LastLevel;

			AddListeners();
			ChristmasTile.ClickListener += ChristmasButtonClickListener;

			// Outside the Christmas map, the Christmas tile looks locked until LastLevel reaches
			// CHRISTMAS_POPUP_LEVEL. Clicking it still reaches the warning branch of
			// ChristmasButtonClickListener.
			if (!_userData.IsChristmasMap && _userData.LastLevel < UserData.CHRISTMAS_POPUP_LEVEL)
			{
				ChristmasTile.SetTileDeactivated();
			}
		}

		/// <summary>
		/// When unlocked, this detaches all map listeners, locks input, teleports the player to the
		/// Christmas tile and shows a loading screen. SwitchMap runs 2 s later through Invoke by
		/// name, so renaming it breaks the switch. levelNumber is not read; GotoMainMap passes -1.
		/// </summary>
		protected void ChristmasButtonClickListener(int levelNumber)
		{
			if (_userData.LastLevel >= UserData.CHRISTMAS_POPUP_LEVEL)
			{
				ChristmasTile.ClickListener -= ChristmasButtonClickListener;
				RemoveListeners();
				_isLevelSelected = true;

				// Toggling the particle object off and on around the move re-enables it at the
				// player's position.
				TeleportParticle.SetActive(false);
				TeleportParticle.transform.position = Player.transform.position + new Vector3(0, 0.6f, 0);
				TeleportParticle.SetActive(true);
				StartCoroutine(TeleportDelayCoroutine(ChristmasTile.gameObject));

				_popupManager.ShowLoadingScene(string.Empty, 1f);
				Invoke("SwitchMap", 2f);
			}
			else
			{
				_popupManager.ShowPopup(_christmasWarnPopup.gameObject);
				_christmasWarnPopup.SubmitListener += CloseChristmasWarnPopup;
			}
		}

		private void CloseChristmasWarnPopup()
		{
			_popupManager.RemoveCurrentPopup();
		}

		/// <summary>
		/// Sets the Christmas flag before loading, so the next scene's MapController reads
		/// IsChristmasMap in its Awake and Start.
		/// </summary>
		protected virtual void SwitchMap()
		{
			_userData.IsChristmasMap = true;
			SceneManager.LoadScene("ChristmasMapScene");
		}

		/// <summary>
		/// UserData raises this after a purchase. It closes the popup and reactivates the first
		/// paid tile, one past the free range of the current map. It restores that tile's color
		/// index 1, then goes through LevelClickedListener so the usual checks and teleport apply.
		/// Example: a LAST_FREE_LEVEL_NUMBER of 29 selects _tiles[30].
		/// </summary>
		private void PremiumPurchasedListener()
		{
			_popupManager.RemoveCurrentPopup();

			var firstPaidLevel = 0;
			if (_userData.IsChristmasMap)
			{
				firstPaidLevel = UserData.LAST_FREE_CHRISTMAS_LEVEL_NUMBER + 1;
			}
			else
			{
				firstPaidLevel = UserData.LAST_FREE_LEVEL_NUMBER + 1;
			}

			_tiles[firstPaidLevel].Obj.GetComponent<MapTileController>().Activate(null);
			_tiles[firstPaidLevel].Obj.GetComponent<MapTileController>().SetColor(1);
			LevelClickedListener(firstPaidLevel);
		}

		/// <summary>
		/// Creates every tile, then walks the solution chain from the start tile. Tile i gets
		/// LevelNumber i, text color band i / 20, the alternative material from i = 80 on, and the
		/// locked look when i exceeds _lastUnlockedLevel. The walk stops at the first tile with no
		/// next link, and that tile is left unnumbered.
		/// </summary>
		protected virtual void BuildMap()
		{
			foreach (var tile in _levelVO.Tiles)
			{
				CreateTile(tile);
			}

			var tileVO = _startTile;
			var i = 0;
			while (tileVO.NextSolutionTileVOList.Count != 0)
			{
				tileVO.Obj.GetComponent<MapTileController>().LevelNumber = i;
				// Example: i = 45 gives color index 2. Locked tiles override this with index 5.
				tileVO.Obj.GetComponent<MapTileController>().SetColor(i / 20);
				tileVO.Obj.GetComponent<MapTileController>().SetMaterial(i >= 80);
				if (i > _lastUnlockedLevel)
				{
					tileVO.Obj.GetComponent<MapTileController>().SetTileDeactivated();
					tileVO.Obj.GetComponent<MapTileController>().SetColor(5);
				}
				else if (i == _userData.SelectedLevel)
				{
					// Set player on the last played level
					Player.transform.position = tileVO.Obj.transform.position;
					// Parenting the player to LevelContainer makes it scroll with the map.
					Player.transform.SetParent(LevelContainer.transform);
				}

				// Reorders _tiles in place. CreateTile already filled the list, so index i exists
				// at every step of the chain.
				_tiles[i] = tileVO;
				i++;

				// Follows only the first solution link. An Id missing from _levelTileMap makes the
				// indexer throw KeyNotFoundException.
				tileVO = _levelTileMap[tileVO.NextSolutionTileVOList[0].SolutionTileId];
			}

			// Example: a _lastUnlockedLevel of 45 gives index 3, so posters 3 and 4 are greyed. A
			// value of 80 or above greys none.
			var disabledPosterIndex = (_lastUnlockedLevel / 20) + 1;
			for (var index = disabledPosterIndex; index < 5; index++)
			{
				Posters[index].GetComponent<SpriteRenderer>().color = COLOR_DISABLED;
			}

			// Applies the same main-map premium check as LevelClickedListener. A free player
			// sitting exactly one past the free range sees that tile locked and the premium popup
			// shown at once.
			if (!_userData.IsPremium && _userData.LastLevel == UserData.LAST_FREE_LEVEL_NUMBER + 1 && !_userData.IsDeprecated)
			{
				_tiles[UserData.LAST_FREE_LEVEL_NUMBER + 1].Obj.GetComponent<MapTileController>().SetTileDeactivated();
				_tiles[UserData.LAST_FREE_LEVEL_NUMBER + 1].Obj.GetComponent<MapTileController>().SetColor(5);

				_popupManager.ShowPremiumPopup();
				_popupManager.BuyPremiumListener += BuyPremium;
			}

			if (IsScrolable)
			{
				// Center the map on the player
				_targetPosition = LevelContainer.transform.position = new Vector3(-Player.transform.position.x, LevelContainer.transform.position.y, LevelContainer.transform.position.z);
				// Posters shift by the map offset divided by 1.6, the same ratio Update uses for
				// drags. Both targets equal the current positions, so Update starts idle.
				_targetPosterPosition = PosterContainer.transform.position = PosterContainer.transform.position + _targetPosition / 1.6f;
			}
		}

		/// <summary>
		/// The order of checks matters. First, an open popup, scrolling or a pending selection
		/// drops the click. Next, the free-tier check offers premium. Then levels past progress are
		/// ignored, and only after that is the selection locked. The already selected level starts
		/// directly; any other level teleports there first.
		/// </summary>
		public void LevelClickedListener(int levelNumber)
		{
			if (_popupManager.IsPopupShown())
			{
				return;
			}

			if (_isScrolling || _isLevelSelected)
			{
				return;
			}

			if (!_userData.IsChristmasMap)
			{
				// This fires only while a free player sits exactly one past the free range and
				// taps beyond it.
				if (!_userData.IsPremium
					&& _userData.LastLevel == UserData.LAST_FREE_LEVEL_NUMBER + 1
					&& !_userData.IsDeprecated
					&& levelNumber > UserData.LAST_FREE_LEVEL_NUMBER)
				{
					_popupManager.ShowPremiumPopup();
					_popupManager.BuyPremiumListener += BuyPremium;
					return;
				}
			}
			else
			{
				if (!_userData.IsPremium
					&& _userData.LastChristmasLevel == UserData.LAST_FREE_CHRISTMAS_LEVEL_NUMBER + 1
					&& !_userData.IsDeprecated
					&& levelNumber > UserData.LAST_FREE_CHRISTMAS_LEVEL_NUMBER)
				{
					_popupManager.ShowPremiumPopup();
					_popupManager.BuyPremiumListener += BuyPremium;
					return;
				}
			}

			if (_userData.IsChristmasMap)
			{
				// The Christmas map compares against the live LastChristmasLevel, and the main map
				// against the Awake snapshot.
				if (levelNumber > _userData.LastChristmasLevel)
				{
					return;
				}
			}
			else
			{
				if (levelNumber > _lastUnlockedLevel)
				{
					return;
				}
			}

			_isLevelSelected = true;

			// If player clicks on currently selected level start it
			if (_userData.IsChristmasMap)
			{
				if (_userData.SelectedChristmasLevel == levelNumber)
				{
					StartLevel(levelNumber);
					return;
				}
			}
			else
			{
				if (_userData.SelectedLevel == levelNumber)
				{
					StartLevel(levelNumber);
					return;
				}
			}

			// From here on, back button and purchase events no longer reach this map.
			RemoveListeners();
			// Otherwise teleport player to the selected level TileController
			var tileVO = _tiles[levelNumber];

			Player.PlayIdleAnimation();
			Player.SetIsMoving(true);

			TeleportParticle.SetActive(false);
			TeleportParticle.transform.position = Player.transform.position + new Vector3(0, 0.6f, 0);
			TeleportParticle.SetActive(true);

			if (_userData.IsSoundEnabled)
			{
				_audioSource.PlayOneShot(TeleportSound);
			}

			foreach (var particle in TeleportParticle.GetComponentsInChildren<ParticleSystem>())
			{
				particle.Play();
			}

			StartCoroutine(TeleportDelayCoroutine(tileVO.Obj));
		}

		/// <summary>
		/// Shrinks the player over 0.3 s and waits 0.5 s. It then replays the particles and sound
		/// at the target, moves and regrows the player, and waits 1.2 s. Finally it starts the
		/// target tile's level, except that a negative LevelNumber skips StartLevel.
		/// </summary>
		private IEnumerator TeleportDelayCoroutine(GameObject tile)
		{
			Player.transform.DOScale(0, 0.3f);
			yield return new WaitForSeconds(0.5f);

			TeleportParticle.SetActive(false);
			TeleportParticle.transform.position = tile.transform.position + new Vector3(0, 0.6f, 0);
			TeleportParticle.SetActive(true);

			if (_userData.IsSoundEnabled)
			{
				_audioSource.PlayOneShot(TeleportSound);
			}

			foreach (var particle in TeleportParticle.GetComponentsInChildren<ParticleSystem>())
			{
				particle.Play();
			}

			Player.transform.position = tile.transform.position;
			Player.transform.DOScale(1, 0.3f);

			Player.PlayIdleAnimation();
			yield return new WaitForSeconds(1.2f);

			var levelNumber = tile.GetComponent<MapTileController>().LevelNumber;
			Debug.Log(levelNumber);
			if (levelNumber >= 0)
			{
				StartLevel(levelNumber);
			}
		}

		/// <summary>
		/// The back button first closes an open popup. Only when no popup is open does it stop the
		/// music, detach listeners and return to IntroScene.
		/// </summary>
		public void GoHomeHandler()
		{
			if (_popupManager.IsPopupShown())
			{
				_popupManager.RemoveCurrentPopup();
			}
			else
			{
				_audioSource.Stop();
				RemoveListeners();
				SceneManager.LoadScene("IntroScene");
			}
		}

		/// <summary>
		/// Runs after Awake. It resolves the remaining services, applies the music setting, creates
		/// the tile containers that BuildMap fills, then tints by the centered position. Two flags
		/// can then lock input: a passed game walks the player to the exit tile, and a finished
		/// Christmas pack goes through the Christmas tile path after one second.
		/// </summary>
		private void Start()
		{
			_popupManager.StopLoadingScene();
			_levelController = FindObjectOfType<LevelController>();
			_audioSource = FindObjectOfType<AudioSourceController>().GetComponent<AudioSource>();
			// Called before BuildMap, which reads SelectedLevel to place the player.
			_userData.DecreaseSelectedLevelForNotPremiumUsers();

			if (_userData.IsMusicEnabled)
			{
				if (!_audioSource.isPlaying)
				{
					_audioSource.Play();
				}
			}
			else
			{
				_audioSource.Stop();
			}

			_levelTileMap = new Dictionary<int, TileVO>();
			_tiles = new List<TileVO>();

			BuildMap();

			// Example: a container x of -32.5 gives t = 0.5, which is the middle palette.
			UpdateColors(-LevelContainer.transform.position.x / 65);

			if (_userData.IsGamePassed)
			{
				_isLevelSelected = true;
				Player.GoToNextTile(_finishTileVO, SwipeDirection.Right);
				Player.PlayerMoveListener += AnimateExitTile;
			}

			if (_userData.IsChristmasPackPassed)
			{
				// Cleared first so the next load of this scene does not repeat the return.
				_userData.IsChristmasPackPassed = false;
				_isLevelSelected = true;
				StartCoroutine(GotoMainMap());
			}
		}

		private IEnumerator GotoMainMap()
		{
			yield return new WaitForSeconds(1);
			ChristmasButtonClickListener(-1);
		}

		/// <summary>
		/// PlayerMoveListener callback for reaching the finish tile; the coordinate is not read.
		/// Parenting the player to the exit tile makes it follow that tile's transform.
		/// </summary>
		public void AnimateExitTile(BoardCoordinate boardCoordinate)
		{
			_finishTileVO.Obj.GetComponent<MapExitTileController>().LiftUp();
			Player.transform.SetParent(_finishTileVO.Obj.transform);

			StartCoroutine(GotoOutroVideoScene());
		}

		private IEnumerator GotoOutroVideoScene()
		{
			yield return new WaitForSeconds(1.8f);
			_popupManager.ShowLoadingScene(string.Empty);
			yield return new WaitForSeconds(1f);

			_audioSource.Stop();
			RemoveListeners();
			SceneManager.LoadSceneAsync("IntroMovieScene");
		}

		/// <summary>
		/// Purchase events are hooked only for non-premium users. RemoveListeners unhooks both
		/// anyway, since removing an unsubscribed C# delegate has no effect.
		/// </summary>
		private void AddListeners()
		{
			if (!_userData.IsPremium)
			{
				_userData.PremiumPurchasedListener += PremiumPurchasedListener;
			}

			GesturesController.BackButtonListener += GoHomeHandler;
		}

		private void RemoveListeners()
		{
			_userData.PremiumPurchasedListener -= PremiumPurchasedListener;
			GesturesController.BackButtonListener -= GoHomeHandler;
		}

		/// <summary>
		/// A mouse press records a start point. Each moving touch shifts the targets by a tenth of
		/// the horizontal finger delta, and the posters by that amount over 1.6. While no level is
		/// selected and the map is more than 0.1 from its target, both containers move a tenth of
		/// the remaining distance each frame.
		/// </summary>
		private void Update()
		{
			if (!IsScrolable || _popupManager.IsPopupShown())
			{
				return;
			}

			var mouseDelta = Vector3.zero;
			if (Input.GetMouseButtonDown(0))
			{
				_mousePosition = Input.mousePosition;
			}

			if (Input.touchCount > 0)
			{
				var touch = Input.GetTouch(0);
				if (touch.phase == TouchPhase.Moved)
				{
					switch (Input.touches[0].phase)
					{
						case TouchPhase.Began:
							_mousePosition = Input.touches[0].position;
							break;

						case TouchPhase.Moved:
							mouseDelta = (Vector3)Input.touches[0].position - _mousePosition;
							_mousePosition = Input.touches[0].position;
							break;
					}

					_targetPosition = LevelContainer.transform.position + new Vector3(mouseDelta.x * 0.1f, 0, 0);
					_targetPosterPosition = PosterContainer.transform.position + new Vector3(mouseDelta.x * 0.1f, 0, 0) / 1.6f;
				}
			}

			if (!_isLevelSelected &&
				Vector3.Distance(LevelContainer.transform.position, _targetPosition) > 0.1f)
			{
				_isScrolling = true;
				var lerpedMapVector = Vector3.Lerp(LevelContainer.transform.position, _targetPosition, 0.1f);
				var lerpedPosterVector = Vector3.Lerp(PosterContainer.transform.position, _targetPosterPosition, 0.1f);

				// Past either end (x above 0 or below -70), the map moves only while the current
				// drag points back inside. Otherwise it stays there.
				if (LevelContainer.transform.position.x > 0)
				{
					if (mouseDelta.x < 0)
					{
						UpdatePosition(lerpedMapVector, lerpedPosterVector);
					}
				}
				else if (LevelContainer.transform.position.x < -70)
				{
					if (mouseDelta.x > 0)
					{
						UpdatePosition(lerpedMapVector, lerpedPosterVector);
					}
				}
				else
				{
					UpdatePosition(lerpedMapVector, lerpedPosterVector);
				}
			}
			else
			{
				_isScrolling = false;
			}
		}

		/// <summary>
		/// Clamps the map to x in [-70, 0], snapping target and container to the bound and the
		/// posters to 4 or -40. Inside the bounds it applies the eased positions. It then re-tints
		/// with t = -x / 70, so x = 0 gives the start palette and x = -70 the end palette.
		/// </summary>
		private void UpdatePosition(Vector3 lerpedLevelVector, Vector3 lerpedPosterVector)
		{
			if (!IsScrolable)
			{
				return;
			}

			if (lerpedLevelVector.x > 0)
			{
				_targetPosition = new Vector3(0, _targetPosition.y, _targetPosition.z);
				LevelContainer.transform.position = new Vector3(0, LevelContainer.transform.position.y, LevelContainer.transform.position.z);
				PosterContainer.transform.position = new Vector3(4, PosterContainer.transform.position.y, PosterContainer.transform.position.z);
			}
			else if (lerpedLevelVector.x < -70)
			{
				_targetPosition = new Vector3(-70, _targetPosition.y, _targetPosition.z);
				LevelContainer.transform.position = new Vector3(-70, LevelContainer.transform.position.y, LevelContainer.transform.position.z);
				PosterContainer.transform.position = new Vector3(-40, PosterContainer.transform.position.y, PosterContainer.transform.position.z);
			}
			else
			{
				LevelContainer.transform.position = lerpedLevelVector;
				PosterContainer.transform.position = lerpedPosterVector;
			}

			UpdateColors(-LevelContainer.transform.position.x / 70);
		}

		/// <summary>
		/// For t from 0 to 0.5 this blends start to middle using t * 2; from 0.5 up it blends
		/// middle to end using (t - 0.5) * 2, and Color.Lerp clamps the factor. Example: t = 0.75
		/// is halfway from middle to end. The Christmas map keeps its own lighting.
		/// </summary>
		private void UpdateColors(float t)
		{
			if (_userData.IsChristmasMap)
			{
				return;
			}

			if (t < 0.5f)
			{
				RenderSettings.ambientLight =
				Color.Lerp(COLOR_START_AMBIENT, COLOR_MIDDLE_AMBIENT, t * 2);
				DirectionalLight.color =
				Color.Lerp(COLOR_START_DIRECTIONAL, COLOR_MIDDLE_DIRECTIONAL, t * 2);
				BackgoundImage.color =
				Color.Lerp(COLOR_START_BACKGROUND, COLOR_MIDDLE_BACKGROUND, t * 2);
				FogImage.color =
				Color.Lerp(COLOR_START_FOG, COLOR_MIDDLE_FOG, t * 2);
			}
			else
			{
				RenderSettings.ambientLight =
				Color.Lerp(COLOR_MIDDLE_AMBIENT, COLOR_END_AMBIENT, (t - 0.5f) * 2);
				DirectionalLight.color =
				Color.Lerp(COLOR_MIDDLE_DIRECTIONAL, COLOR_END_DIRECTIONAL, (t - 0.5f) * 2);
				BackgoundImage.color =
				Color.Lerp(COLOR_MIDDLE_BACKGROUND, COLOR_END_BACKGROUND, (t - 0.5f) * 2);
				FogImage.color =
				Color.Lerp(COLOR_MIDDLE_FOG, COLOR_END_FOG, (t - 0.5f) * 2);
			}
		}

		/// <summary>
		/// Stores the zero-based selection for the active map and shows a one-based header.
		/// Example: selection 4 shows the localized "level" term, then 5, then any title from
		/// LevelController.
		/// </summary>
		public void StartLevel(int selectedLevelNumber)
		{
			ChristmasTile.ClickListener -= ChristmasButtonClickListener;
			var headerText = I2.Loc.LocalizationManager.GetTermTranslation("level") + " ";
			if (_userData.IsChristmasMap)
			{
				_userData.SelectedChristmasLevel = selectedLevelNumber;
				headerText += _userData.SelectedChristmasLevel + 1;
			}
			else
			{
				_userData.SelectedLevel = selectedLevelNumber;
				headerText += _userData.SelectedLevel + 1;
			}

			var levelTitle = string.Empty;
			if (_levelController.GetLevelTitle() != null)
			{
				levelTitle = _levelController.GetLevelTitle();
			}

			_popupManager.ShowLoadingScene(headerText + levelTitle);
			StartCoroutine(ChangeScene());
		}

		/// <summary>
		/// Listeners are detached before the one-second wait, so the back button cannot load
		/// IntroScene during the transition.
		/// </summary>
		private IEnumerator ChangeScene()
		{
			RemoveListeners();
			yield return new WaitForSeconds(1);
			SceneManager.LoadScene("GameScene");
		}

		/// <summary>
		/// Exit tiles use ExitTilePrefab, get progress _lastUnlockedLevel out of 100 and lower
		/// their blocks. Other tiles get the click hook and a TileController model, and the Start
		/// tile is kept for BuildMap. A duplicate Id makes Dictionary.Add throw.
		/// </summary>
		protected void CreateTile(TileVO tile)
		{
			GameObject tileGO = null;
			if (tile.Type != TileType.Exit)
			{
				tileGO = Instantiate(TilePrefab);
				tileGO.GetComponent<MapTileController>().ClickListener += LevelClickedListener;
				if (tile.Type == TileType.Start)
				{
					_startTile = tile;
				}
				TileController controller = tileGO.GetComponent<TileController>();
				controller.SetModel(tile);
				tile.Controller = controller;
			}
			else
			{
				tileGO = Instantiate(ExitTilePrefab);
				tileGO.GetComponent<MapExitTileController>().SetTotalPuzzles(100);
				tileGO.GetComponent<MapExitTileController>().SetCurrentPuzzle(_lastUnlockedLevel);
				tileGO.GetComponent<MapExitTileController>().RemoveMapExitTile();
				_finishTileVO = tile;
			}
			_levelTileMap.Add(tile.Id, tile);
			_tiles.Add(tile);
			tile.Obj = tileGO;
			// Layout X and Y map to world x and z. SetParent with worldPositionStays false keeps
			// this as the local position under LevelContainer.
			tileGO.transform.position = new Vector3(tile.X, 0, tile.Y);
			tileGO.transform.SetParent(LevelContainer.transform, false);
		}

		public void BuyPremium()
		{
			FindObjectOfType<StoreController>().BuyPremium(false);
		}
	}

	/// <summary>
	/// Unity serializes only the public fields here, so Id is not saved with the asset.
	/// </summary>
	[Serializable]
	public class MapItem
	{
		public TextAsset Json;
		public Button Button;

		private int _id;
		public int Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}
	}
}
