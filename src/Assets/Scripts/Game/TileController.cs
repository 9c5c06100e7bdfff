/*
 * Runs one board tile. SetModel builds the tile's look and extra objects from a TileVO. Activate
 * and Deactivate raise or drop the tile and blend its materials through coroutines. A life-step
 * counter decides when the tile falls: a multi tile needs two deactivations, and an invisible tile
 * starts at zero, already lowered. SetMaterials must run before SetModel, because every tile reads
 * the shared static materials it sets. Execute turns landing on a special tile into events, and
 * RemoveParticle fades a color flame and then blends the tile back to normal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Game.VO;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Game
{
	public class TileController : MonoBehaviour,ITileController
	{
		public const float DefaultFinishTileY = 0.25f;
		public const float DefaultColorPickerTileY = 0;
		public const float DefaultFallingDepthY = 0.5f;

		public const int UP = 1;
		public const int LEFT = 2;
		public const int DOWN = 3;
		public const int RIGHT = 4;
		public const int RIGHT_UP = 5;
		public const int RIGHT_DOWN = 6;
		public const int LEFT_UP = 7;
		public const int LEFT_DOWN = 8;
		public const int UP_RIGHT = 9;
		public const int UP_LEFT = 10;
		public const int DOWN_RIGHT = 11;
		public const int DOWN_LEFT = 12;

		public const int HINT_START = 1;
		public const int HINT_FINISH = 2;
		
		/// <summary>
		/// These are compared with TileVO.Type. Any value not handled by a branch keeps the normal
		/// material and the normal deactivate blend.
		/// </summary>
		public const int TYPE_NORMAL = 0;
		public const int TYPE_START = 1;
		public const int TYPE_FINISH = 2;
		public const int TYPE_MULTI = 3;
		public const int TYPE_SLIDE = 4;
		public const int TYPE_TELEPORT = 5;
		public const int TYPE_BRIDGE = 6;
		public const int TYPE_INVISIBLE = 7;
		public const int TYPE_RED = 10;
		public const int TYPE_GREEN = 11;
		public const int TYPE_BLUE = 12;
		public const int TYPE_YELLOW = 13;
		public const int TYPE_HINT = 20;

		/// <summary>
		/// Shared by every tile. SetMaterials is the only method that fills them, so they stay null
		/// until it runs.
		/// </summary>
		private static Material BlendMultiMaterial;
		private static Material BlendedMaterial;
		private static Material BlendedReverseMaterial;
		private static Material BlendHoleMaterial;
		private static Material BlendSpecialTilesMaterial;
		private static Material NormalMaterial;
		private static Material DeactivatedMaterial;
		private static Material MultiMaterial;
		private static Material TeleportMaterial1;
		private static Material TeleportMaterial2;
		private static Material TeleportMaterial3;
		private static Material TeleportMaterial4;
		private static Material SlideMaterlial;
		private static Material BridgeMaterial;
		private static Material RedMaterial;
		private static Material GreenMaterial;
		private static Material BlueMaterial;
		private static Material YellowMaterial;
		public static Material ColumnMaterial;
		public static Material FinishMaterial;
		public static Material FinishBlockMaterial;

		/// <summary>
		/// The material the tile settles on after an activating blend. Special-tile blends also
		/// read its main texture as the blend source.
		/// </summary>
		private Material _mainMaterial;

		/// <summary>
		/// Awake copies one entry into the four picker fields: index 1 when UserData reports
		/// IsChristmasMap, otherwise index 0.
		/// </summary>
		public ColorPickerVO[] ColorPickers = new ColorPickerVO[2];

		private GameObject RedMaterialColorPicker;
		private GameObject GreenMaterialColorPicker;
		private GameObject BlueMaterialColorPicker;
		private GameObject YellowMaterialColorPicker;

		public GameObject RedColorBall;
		public GameObject YellowColorBall;
		
		public GameObject HintPrefab;
		public Transform ColorPickerPlaceholder;

		public Material HintMaterial;
		public Mesh RectMesh;
		public Mesh CircleMesh;
		public Mesh NormalMesh;
		public Mesh TeleportMesh;
		public Mesh BridgeMesh;
		public Mesh SlideMesh;
		public GameObject SlidePropailer;
		public GameObject TeleportButton;
		public GameObject BridgeButton;
		/// <summary>
		/// Set to TeleportButton or BridgeButton by SetModel. While it is null, PressButton and
		/// ResetButton do nothing.
		/// </summary>
		private GameObject _currentButtonObject;

		public GameObject ParticleFlameRed;
		public GameObject ParticleFlameBlue;
		public GameObject ParticleFlameYellow;
		public GameObject ParticleFlameGreen;

		public GameObject Column;
		
		protected GameObject ParticleFlame;

		protected TileVO _model;
		protected MeshRenderer _tileRenderer;
		/// <summary>
		/// The number of deactivations left before the tile falls. SetModel sets it to 1, to 2 for
		/// multi tiles and to 0 for invisible tiles. Deactivate decrements it and Activate
		/// increments it.
		/// </summary>
		private Int32 _lifeSteps;

		private GameObject _colorPicker;
		private ColorBallVO _colorBall;

		private GameObject _slidePropailer;
		private const float TileScale = 1;

		protected bool _isActive;
		/// <summary>
		/// The particle cap at full strength. DimParticleEffect scales it down toward zero.
		/// </summary>
		private Int32 _maxParticles = 40;

		private Boolean _isSoundEnabled;
		private AudioSource _audioSource;
		public AudioClip PutSound;
		public AudioClip PutWrongSound;

		/// <summary>
		/// Execute raises this event and the teleport event with the model's BindIDs list.
		/// </summary>
		public delegate void BridgeTriggerEvent(List<int> bindTileIDs);
		public event BridgeTriggerEvent BridgeTriggerListener;

		public delegate void TeleportTriggerEvent(List<int> bindTileIDs);
		public event TeleportTriggerEvent TeleportTriggerListener;

		public delegate void FinishTriggerEvent();
		public event FinishTriggerEvent FinishTriggerListener;

		public delegate void SlideTriggerEvent();
		public event SlideTriggerEvent SlideTriggerListener;

		public delegate void HintTriggerEvent();
		public event HintTriggerEvent HintCollectTriggerListener;

		public delegate void PuzzleSolvedAction();
		public event PuzzleSolvedAction PuzzleSolvedListener;

		/// <summary>
		/// If the selected ColorPickers entry is null, Awake returns early and the four picker
		/// prefabs stay unassigned.
		/// </summary>
		private void Awake()
		{
			_isSoundEnabled = FindObjectOfType<UserData>().IsSoundEnabled;
			_audioSource = FindObjectOfType<AudioSource>();
			_tileRenderer = GetComponent<MeshRenderer>();
			var mapIndex = 0;
			if (FindObjectOfType<UserData>().IsChristmasMap)
			{
				mapIndex = 1;
			}
			if (ColorPickers[mapIndex] == null)
			{
				return;
			}
			RedMaterialColorPicker = ColorPickers[mapIndex].RedColorPicker;
			GreenMaterialColorPicker = ColorPickers[mapIndex].GreenPicker;
			YellowMaterialColorPicker = ColorPickers[mapIndex].YellowColorPicker;
			BlueMaterialColorPicker = ColorPickers[mapIndex].BlueColorPicker;
		}

		public bool IsActive()
		{
			return _isActive;
		}

		public TileVO GetModel()
		{
			return _model;
		}

		/// <summary>
		/// Copies the whole material set into the statics used by SetModel, SetTeleportColor and
		/// every blend coroutine.
		/// </summary>
		public static void SetMaterials(TileMaterialVO materialVO)
		{
			BlendedMaterial = materialVO.BlendedMaterial;
			BlendedReverseMaterial = materialVO.BlendedReverseMaterial;
			BlendHoleMaterial = materialVO.BlendHoleMaterial;
			BlendMultiMaterial = materialVO.BlendMultiMaterial;
			BlendSpecialTilesMaterial = materialVO.BlendSpecialMaterial;
			NormalMaterial = materialVO.NormalMaterial;
			FinishMaterial = materialVO.FinishMaterial;
			FinishBlockMaterial = materialVO.FinishBlockMaterial;
			MultiMaterial = materialVO.MultiMaterial;
			TeleportMaterial1 = materialVO.TeleportMaterial1;
			TeleportMaterial2 = materialVO.TeleportMaterial2;
			TeleportMaterial3 = materialVO.TeleportMaterial3;
			TeleportMaterial4 = materialVO.TeleportMaterial4;
			SlideMaterlial = materialVO.SlideMaterlial;
			BridgeMaterial = materialVO.BridgeMaterial;
			RedMaterial = materialVO.RedMaterial;
			GreenMaterial = materialVO.GreenMaterial;
			BlueMaterial = materialVO.BlueMaterial;
			YellowMaterial = materialVO.YellowMaterial;
			ColumnMaterial = materialVO.ColumnMaterial;
			DeactivatedMaterial = materialVO.DeactivatedMaterial;
		}

		/// <summary>
		/// Colors 1 to 4 select a teleport material, which is written to both the renderer and
		/// _mainMaterial so later blends keep that color. Any other value changes nothing.
		/// </summary>
		public void SetTeleportColor(Int32 color)
		{
			switch (color)
			{
				case 1:
					_tileRenderer.material = _mainMaterial = TeleportMaterial1;
					break;
				case 2:
					_tileRenderer.material = _mainMaterial = TeleportMaterial2;
					break;
				case 3:
					_tileRenderer.material = _mainMaterial = TeleportMaterial3;
					break;
				case 4:
					_tileRenderer.material = _mainMaterial = TeleportMaterial4;
					break;
			}
		}

		/// <summary>
		/// Uses up one life step. At zero the tile turns inactive, drops to -0.5 over 0.7 seconds
		/// and fades according to its type. For example, a multi tile starts at 2: the first call
		/// leaves 1 and only blends multi to normal, and the second call drops the tile.
		/// </summary>
		public void Deactivate()
		{
			_lifeSteps--;
			float blendTime = 0.7f;
			// Halts blends from earlier calls so two coroutines never drive the renderer at once.
			// This also stops a slide tile's propeller spin.
			StopAllCoroutines();

			if (_lifeSteps == 0)
			{
				_isActive = false;
				TweenTile(-DefaultFallingDepthY, blendTime, 0, null, Ease.Linear);

				switch (_model.Type)
				{
					case TYPE_SLIDE:
						BlendMaterialSpecialDeactivate(blendTime, false);
						StopCoroutine("RotateCoroutine");
						break;
					case TYPE_TELEPORT:
					case TYPE_BRIDGE:
						BlendMaterialSpecialDeactivate(blendTime, false);
						break;
					default:
						// A color hole blends from its own texture through BlendHoleNormal, which
						// also raises PuzzleSolvedListener.
						if (!_model.IsColorHole)
						{
							BlendMaterialNormalDeactivate(blendTime);
						}
						else
						{
							BlendHoleNormal();
						}
						break;
				}
			}
			else
			{
				if (_model.Type == TYPE_MULTI)
				{
					BlendMaterialMultiNormal(blendTime, false);
				}
			}
		}

		/// <summary>
		/// An inactive tile regains a step, blends to its active material and rises to local y 0
		/// over 0.5 seconds, and onActivate runs only when the rise ends. An active multi tile
		/// instead regains a step, blends back to the multi look and calls onActivate immediately.
		/// Any other active tile ignores the call.
		/// </summary>
		public void Activate(Action onActivate)
		{
			if(!_isActive)
			{
				_isActive = true;
				_lifeSteps++;

				// Kills a falling tween left over from Deactivate so it cannot fight the rise.
				transform.DOKill();
				StopAllCoroutines();

				switch (_model.Type)
				{
					case TYPE_SLIDE:
						// A reverse blend runs the strength from 1 to 0 and ends on _mainMaterial,
						// restoring the special texture.
						BlendMaterialSpecialDeactivate(1, true);
						// Restarts the spin that StopAllCoroutines halted above.
						StartCoroutine("RotateCoroutine");
						break;
					case TYPE_BRIDGE:
						BlendMaterialSpecialDeactivate(1, true);
						ResetButton();
						break;
					case TYPE_TELEPORT:
						BlendMaterialSpecialDeactivate(1, true);
						ResetButton();
						break;
					default:
						BlendMaterialNormalActivate(1);
						break;
				}
				// Keeps local x and z and moves only y back to ground level.
				TweenTile(new Vector3(transform.localPosition.x, 0, transform.localPosition.z), 0.5f, 0, (() =>
				{
					if (onActivate != null)
						onActivate();

				}), Ease.InExpo);
			}
			else
			{
				if (_model.Type == TYPE_MULTI)
				{
					_lifeSteps++;
					BlendMaterialMultiNormal(1, true);
					if (onActivate != null)
						onActivate();
				}
			}
		}

		/// <summary>
		/// Changes only the mesh and the material, making NormalMaterial the target of later
		/// blends. The model's type is left as it is.
		/// </summary>
		public void SetAsNormalTile()
		{
			GetComponent<MeshFilter>().mesh = NormalMesh;
			GetComponent<MeshRenderer>().material = _mainMaterial = NormalMaterial;
		}

		/// <summary>
		/// Destroys every object SetModel spawned and stops coroutines and tweens first, so that
		/// only the ones the following SetModel starts keep running. The tile returns to its
		/// initial state, life steps included.
		/// </summary>
		public void ResetTile()
		{
			if(ParticleFlame != null)
			{
				Destroy(ParticleFlame);
			}

			if(_colorPicker != null)
			{
				Destroy(_colorPicker);
			}

			if (_colorBall != null)
			{
				Destroy(_colorBall.gameObject);
				_colorBall = null;
			}

			if (_slidePropailer != null)
			{
				Destroy(_slidePropailer);
			}
			StopAllCoroutines();
			transform.DOKill();
			SetModel(_model);
		}

		/// <summary>
		/// Raises the event for the model's type. Normal, start and unlisted types do nothing, and
		/// an event with no subscribers is skipped.
		/// </summary>
		public void Execute()
		{
			switch (_model.Type)
			{
				case TYPE_NORMAL:
					break;
				case TYPE_START:
					break;
				case TYPE_FINISH:
					if(FinishTriggerListener != null)
					{
						FinishTriggerListener();
					}
					break;
				case TYPE_BRIDGE:
					if (BridgeTriggerListener != null)
					{
						BridgeTriggerListener(_model.BindIDs);
					}
					break;
				case TYPE_TELEPORT:
					if (TeleportTriggerListener != null)
					{
						TeleportTriggerListener(_model.BindIDs);
					}
					break;
				case TYPE_SLIDE:
					if (SlideTriggerListener != null)
					{
						SlideTriggerListener();
					}
					break;
				case TYPE_HINT:
					if (HintCollectTriggerListener != null)
					{
						HintCollectTriggerListener();
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Also changes the model itself: IsNormalTile is cleared, IsFirstHint is set, and a hint
		/// type becomes normal. Grid X 3 and Y 2 place the tile at world (3, 0, 2), because
		/// TileScale is 1.
		/// </summary>
		public void SetModel(TileVO model)
		{
			_isActive = true;
			_model = model;
			_lifeSteps = 1;
			transform.position = new Vector3(model.X * TileScale, 0, model.Y * TileScale);
			_model.IsNormalTile = false;
			_model.IsFirstHint = true;
			_mainMaterial = NormalMaterial;

			if (model.Type == TYPE_HINT)
			{
				model.Type = TYPE_NORMAL;
			}

			if (model.Type == TYPE_NORMAL)
			{
				_model.IsNormalTile = true;
			}
			else if(model.Type == TYPE_HINT)
			{
				_model.IsNormalTile = true;
				_colorPicker = Instantiate(HintPrefab);
				_colorPicker.transform.SetParent(_model.Obj.transform, false);
			}
			else if (model.Type == TYPE_GREEN)
			{
				if (model.IsColorPicker)
				{
					_colorPicker = Instantiate(GreenMaterialColorPicker);
					// SetParent keeps the world position by default, so localPosition is zeroed
					// afterwards to center the picker on the placeholder.
					_colorPicker.transform.SetParent(ColorPickerPlaceholder);
					_colorPicker.transform.localPosition = Vector3.zero;
				}
				else
				{
					_mainMaterial = GreenMaterial;
					GetComponent<MeshFilter>().mesh = RectMesh;
					ParticleFlame = Instantiate(ParticleFlameGreen);
				}
			}
			else if (model.Type == TYPE_RED)
			{
				if (model.IsColorPicker)
				{
					_colorPicker = Instantiate(RedMaterialColorPicker);
					_colorPicker.transform.SetParent(ColorPickerPlaceholder);
					_colorPicker.transform.localPosition = Vector3.zero;
					
				}
				else if (model.IsColorBall)
				{
					// The ball records its color code and the model it sits on. SetColorBall later
					// moves it to another tile.
					_colorBall = new ColorBallVO();
					_colorBall.gameObject = Instantiate(RedColorBall);
					_colorBall.gameObject.transform.SetParent(ColorPickerPlaceholder);
					_colorBall.gameObject.transform.localPosition = Vector3.zero;
					_colorBall.Color = TYPE_RED;
					_colorBall.tile = model;
				
				}
				else
				{
					_mainMaterial = RedMaterial;
					GetComponent<MeshFilter>().mesh = CircleMesh;
					ParticleFlame = Instantiate(ParticleFlameRed);
				}
			}
			else if (model.Type == TYPE_BLUE)
			{
				if (model.IsColorPicker)
				{
					_colorPicker = Instantiate(BlueMaterialColorPicker);
					_colorPicker.transform.SetParent(ColorPickerPlaceholder);
					_colorPicker.transform.localPosition = Vector3.zero;
				}
				else
				{
					_mainMaterial = BlueMaterial;
					GetComponent<MeshFilter>().mesh = RectMesh;
					ParticleFlame = Instantiate(ParticleFlameBlue);
				}
			}
			else if (model.Type == TYPE_YELLOW)
			{
				if (model.IsColorPicker)
				{
					_colorPicker = Instantiate(YellowMaterialColorPicker);
					_colorPicker.transform.SetParent(ColorPickerPlaceholder);
					_colorPicker.transform.localPosition = Vector3.zero;
				}
				else if (model.IsColorBall)
				{
					_colorBall = new ColorBallVO();
					_colorBall.gameObject = Instantiate(YellowColorBall);
					_colorBall.gameObject.transform.SetParent(ColorPickerPlaceholder);
					_colorBall.gameObject.transform.localPosition = Vector3.zero;
					_colorBall.Color = TYPE_YELLOW;
					_colorBall.tile = model;

				}
				else
				{
					_mainMaterial = YellowMaterial;
					GetComponent<MeshFilter>().mesh = CircleMesh;
					ParticleFlame = Instantiate(ParticleFlameYellow);
				}
			}

			else if (model.Type == TYPE_MULTI)
			{
				// A multi tile survives one extra deactivation before it falls.
				_lifeSteps = 2;
				_mainMaterial = MultiMaterial;
			}
			else if (model.Type == TYPE_SLIDE)
			{
				_mainMaterial = SlideMaterlial;
				GetComponent<MeshFilter>().mesh = SlideMesh;
				_slidePropailer = Instantiate(SlidePropailer);
				_slidePropailer.transform.SetParent(transform, false);
				StartCoroutine("RotateCoroutine");
			}
			else if (model.Type == TYPE_TELEPORT)
			{
				_mainMaterial = TeleportMaterial1;
				GetComponent<MeshFilter>().mesh = TeleportMesh;
				// Shows the button at its resting local height of 0, the height ResetButton
				// returns to.
				TeleportButton.SetActive(true);
				TeleportButton.transform.localPosition = Vector3.zero;
				_currentButtonObject = TeleportButton;
			}
			else if (model.Type == TYPE_BRIDGE)
			{
				_mainMaterial = BridgeMaterial;
				GetComponent<MeshFilter>().mesh = BridgeMesh;
				BridgeButton.SetActive(true);
				BridgeButton.transform.localPosition = Vector3.zero;
				_currentButtonObject = BridgeButton;
			}
			else if (model.Type == TYPE_INVISIBLE)
			{
				// The tile starts inactive, with no life steps and half a unit below ground, so
				// only Activate brings it up.
				_isActive = false;
				_mainMaterial = DeactivatedMaterial;
				_lifeSteps = 0;
				gameObject.transform.position -= new Vector3(0, TileScale / 2, 0);
			}

			// Moves the flame onto the tile and parents it there so it follows the tile's tweens.
			if (ParticleFlame != null)
			{
				ParticleFlame.transform.position = transform.position;
				ParticleFlame.transform.SetParent(transform);
			}
			// Applied last so each branch's choice of material takes effect. Branches that choose
			// none keep NormalMaterial.
			_tileRenderer.material = _mainMaterial;
			Column.GetComponent<Renderer>().material = ColumnMaterial;
		}

		/// <summary>
		/// Adds 10 degrees of yaw each frame. The angle wraps through Euler conversion, so 355
		/// becomes 365, which is read as 5.
		/// </summary>
		public IEnumerator RotateCoroutine()
		{
			while (true)
			{
				_slidePropailer.transform.localRotation = Quaternion.Euler(0, _slidePropailer.transform.localRotation.eulerAngles.y + 10, 0);
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Sinks the button to local y -0.1 over 0.5 seconds. ResetButton tweens it back to 0.
		/// </summary>
		public void PressButton()
		{
			if(_currentButtonObject != null)
			{
				_currentButtonObject.transform.DOLocalMoveY(-0.1f, 0.5f);
			}
		}

		public void ResetButton()
		{
			if (_currentButtonObject != null)
			{
				_currentButtonObject.transform.DOLocalMoveY(0, 0.5f);
			}
		}

		/// <summary>
		/// Plays the wrong or correct placement sound if sound was enabled at Awake, then fades the
		/// flame over the given number of seconds.
		/// </summary>
		public void RemoveParticle(float time, bool isWrong)
		{
			if (_isSoundEnabled)
			{
				if (isWrong)
				{
					_audioSource.PlayOneShot(PutWrongSound);
				}
				else
				{
					_audioSource.PlayOneShot(PutSound);
				}
			}
			StartCoroutine(DimParticleEffect(time));
		}

		/// <summary>
		/// Moves in world space and changes only y. The Vector3 overload below moves in local space
		/// to a full point.
		/// </summary>
		public void TweenTile(float tweenY, float tweenDuration, float delay, Action onCompleteAction, Ease easeType)
		{
			transform.DOMove(new Vector3(transform.position.x, tweenY, transform.position.z), tweenDuration).SetEase(easeType).SetDelay(delay).OnComplete(
			() =>
			{
				if (onCompleteAction != null)
					onCompleteAction();
			});
		}

		public void TweenTile(Vector3 endPosition, float tweenDuration, float delay, Action onCompleteAction, Ease easeType)
		{
			transform.DOLocalMove(endPosition, tweenDuration).SetEase(easeType).SetDelay(delay).OnComplete(
			() =>
			{
				if (onCompleteAction != null)
					onCompleteAction();
			});
		}

		public GameObject GetColorPicker()
		{
			return _colorPicker;
		}

		public ColorBallVO GetColorBall()
		{
			return _colorBall;
		}

		/// <summary>
		/// Reparents a ball taken from another tile onto this one and binds it to this model.
		/// Passing null only clears the slot.
		/// </summary>
		public void SetColorBall(ColorBallVO colorBall)
		{
			_colorBall = colorBall;
			if (_colorBall == null)
			{
				return;
			}
			_colorBall.gameObject.transform.SetParent(gameObject.transform);
			_colorBall.tile = _model;
		}

		/// <summary>
		/// Multiplies each child system's cap by 1 - t as the eased t rises from 0. For example, t
		/// 0.25 gives 30 of 40 particles. When no flame exists, nothing runs, so
		/// PuzzleSolvedListener is not raised.
		/// </summary>
		public IEnumerator DimParticleEffect(float time)
		{
			float currentTime = 0;
			var function = Interpolate.Ease(Interpolate.EaseType.EaseInCirc);
			if (ParticleFlame != null)
			{
				var particles = ParticleFlame.GetComponentsInChildren<ParticleSystem>();
				var t = 0.0f;
				while (currentTime < time)
				{
					// t is computed before currentTime advances, so the first frame uses t 0.
					t = function(0, 1, currentTime, time);

					currentTime += Time.deltaTime;
					foreach (var ps in particles)
					{
						ps.maxParticles = (Int32)(_maxParticles * (1 - t));
					}
					yield return new WaitForEndOfFrame();
				}
				BlendHoleNormal();
				Destroy(ParticleFlame);
			}
		}

		public void SetFinishTileSkin()
		{
			GetComponent<Renderer>().material = FinishMaterial;
		}

		/// <summary>
		/// Reached from Deactivate on a color hole and at the end of DimParticleEffect. It notifies
		/// listeners before the blend starts.
		/// </summary>
		public void BlendHoleNormal()
		{
			if(PuzzleSolvedListener != null)
			{
				PuzzleSolvedListener();
			}
			StartCoroutine("BlendHoleMaterialEnumerator");
		}

		/// <summary>
		/// The old main texture is captured before _mainMaterial switches to NormalMaterial, then
		/// fed to the hole shader as _Input. The blend runs over one second.
		/// </summary>
		public IEnumerator BlendHoleMaterialEnumerator()
		{
			var currentTime = 0.0f;
			var time = 1.0f;
			var function = Interpolate.Ease(Interpolate.EaseType.Linear);
			var t = 0.0f;

			GetComponent<MeshFilter>().mesh = NormalMesh;
			var tex = _mainMaterial.GetTexture("_MainTex");
			_mainMaterial = NormalMaterial;
			GetComponent<Renderer>().material = BlendHoleMaterial;
			// Reading the material back returns this renderer's own instance, so SetFloat does not
			// change the shared static material on other tiles.
			var material = GetComponent<Renderer>().material;
			material.SetTexture("_Input", tex );
			material.SetFloat("_BlendStrength", 0);
			while (currentTime < time)
			{
				t = function(0, 1, currentTime, time);
				material.SetFloat("_BlendStrength", t);

				currentTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			GetComponent<Renderer>().material = NormalMaterial;
		}

		public void BlendMaterialMultiNormal(float time, bool reverseBlend)
		{
			StartCoroutine(BlendMultiMaterialEnumerator(time, reverseBlend));
		}

		/// <summary>
		/// The forward blend runs the strength from 0 to 1 and ends on NormalMaterial. The reverse
		/// blend runs from 1 to 0 and ends on MultiMaterial, matching a multi tile losing or
		/// regaining its second step.
		/// </summary>
		public IEnumerator BlendMultiMaterialEnumerator(float time, bool reverseBlend)
		{
			var currentTime = 0.0f;
			var function = Interpolate.Ease(Interpolate.EaseType.Linear);
			var t = 0.0f;

			GetComponent<Renderer>().material = BlendMultiMaterial;
			var material = GetComponent<Renderer>().material;
			material.SetFloat("_BlendStrength", reverseBlend ? 1 : 0);
			while (currentTime < time)
			{
				t = function(0, 1, currentTime, time);
				material.SetFloat("_BlendStrength", reverseBlend ? 1-t : t);

				currentTime += Time.deltaTime; 
				yield return new WaitForEndOfFrame();
			}
			GetComponent<Renderer>().material = reverseBlend ? MultiMaterial : NormalMaterial;
		}

		public void BlendMaterialNormalDeactivate(float time)
		{
			StartCoroutine(BlendNormalMaterial(time));
		}

		/// <summary>
		/// The loop stops just short of 1, so the final material swap is what sets the deactivated
		/// end state.
		/// </summary>
		public IEnumerator BlendNormalMaterial(float time)
		{
			var currentTime = 0.0f;
			var function = Interpolate.Ease(Interpolate.EaseType.Linear);
			var t = 0.0f;

			GetComponent<Renderer>().material = BlendedMaterial;
			var material = GetComponent<Renderer>().material;
			while (currentTime < time)
			{
				t = function(0, 1, currentTime, time);
				material.SetFloat("_BlendStrength", t);
				currentTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			GetComponent<Renderer>().material = DeactivatedMaterial;
		}

		public void BlendMaterialNormalActivate(float time)
		{
			StartCoroutine(BlendNormalMaterialActivate(time));
		}

		/// <summary>
		/// The same ramp as BlendNormalMaterial, but on the reverse material, ending on
		/// NormalMaterial.
		/// </summary>
		public IEnumerator BlendNormalMaterialActivate(float time)
		{
			var currentTime = 0.0f;
			var function = Interpolate.Ease(Interpolate.EaseType.Linear);
			var t = 0.0f;

			GetComponent<Renderer>().material = BlendedReverseMaterial;
			var material = GetComponent<Renderer>().material;
			while (currentTime < time)
			{
				t = function(0, 1, currentTime, time);
				material.SetFloat("_BlendStrength", t);
				currentTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			GetComponent<Renderer>().material = NormalMaterial;
		}

		public void BlendMaterialSpecialDeactivate(float time, bool reverseBlend)
		{
			StartCoroutine(BlendSpecialMaterial(time, reverseBlend));
		}

		/// <summary>
		/// The texture is read from _mainMaterial, so a color set by SetTeleportColor carries
		/// through. The forward blend ends deactivated, and the reverse blend ends on
		/// _mainMaterial.
		/// </summary>
		public IEnumerator BlendSpecialMaterial(float time, bool reverseBlend)
		{
			var currentTime = 0.0f;
			var function = Interpolate.Ease(Interpolate.EaseType.Linear);
			var t = 0.0f;
			var tex = _mainMaterial.GetTexture("_MainTex");
			GetComponent<Renderer>().material = BlendSpecialTilesMaterial;
			var material = GetComponent<Renderer>().material;
			material.SetTexture("_Input", tex);
			material.SetFloat("_BlendStrength", reverseBlend ? 1 : 0);
			while (currentTime < time)
			{
				t = function(0, 1, currentTime, time);
				material.SetFloat("_BlendStrength", reverseBlend ? 1-t : t);
				currentTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			GetComponent<Renderer>().material = reverseBlend ? _mainMaterial : DeactivatedMaterial;
		}

		public int GetLifeSteps()
		{
			return _lifeSteps;
		}

		/// <summary>
		/// Restores the starting count for normal (1), multi (2) and slide (1) tiles. Other types
		/// keep their current count.
		/// </summary>
		public void ResetLifeSteps()
		{
			switch (_model.Type)
			{
				case TYPE_NORMAL:
					_lifeSteps = 1;
					break;
				case TYPE_MULTI:
					_lifeSteps = 2;
					break;
				case TYPE_SLIDE:
					_lifeSteps = 1;
					break;
			}
		}
	}
}
