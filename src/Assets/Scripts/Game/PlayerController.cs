/*
 * Moves a board character between tiles with DOTween, chooses its animations and sounds, carries a
 * colour-picker object, and reports progress through events. Each move sets the board coordinate
 * and the moving flag first, tweens X and Z over 0.5 × _speedScale seconds, then clears the flag
 * and raises PlayerMoveListener. A pick lands on the tile, plays Pick, and after a further delay
 * attaches the picker to PickerPlaceholder and raises PickAnimationCompleteListener. A put drops
 * the picker into a hole tile and destroys it. Undo either returns the picker or just walks back.
 * Update plays a random idle animation after 10 s without movement.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Game
{
    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// Vertical offset added to a tile's position when snapping; at zero the player sits at the
        /// tile's own height.
        /// </summary>
        const float DefaultPlayerPosition = 0f;

        /// <summary>
        /// True while a move, pick, put or fall runs; it pauses the idle timer and is what
        /// IsPlayerInAction reports.
        /// </summary>
        bool _isMoving;
        Assets.Scripts.Game.VO.BoardCoordinate _boardCoordinate;
        /// <summary>
        /// Scales move and pick timings: at 0.8333333 a 0.5 s step takes about 0.417 s, and the
        /// 0.65 s pick delay about 0.542 s.
        /// </summary>
        public float _speedScale = 0.8333333f;
        /// <summary>
        /// Held colour, taken from the picked tile's Type; 0 means nothing is held.
        /// </summary>
        int Color;
        /// <summary>
        /// The carried picker; a non-null value selects the Pick* animations and makes
        /// HasColorPicker true.
        /// </summary>
        GameObject _colorPicker;
        Animator _animationComponent;
        /// <summary>
        /// Hole tile of the current put, kept for PutAnimationCompleteListener, which runs 0.3 s
        /// later.
        /// </summary>
        TileController _holeTileController;
        public Transform PickerPlaceholder;
        public AudioClip MoveSound;
        public AudioClip PickSound;
        public AudioClip StickSound;
        AudioSource _audioSource;
        bool _isSoundEnabled;
        public event LoseAnimationCompleteAction LoseAnimationCompleteListener;

        public event PlayerMoveAction PlayerMoveListener;

        public delegate void LoseAnimationCompleteAction();
        public delegate void PickAnimationFinished();
        public delegate void PlayerMoveAction(Assets.Scripts.Game.VO.BoardCoordinate boardCoordinate);
        bool _isWrongColor;

        //Timer for playing special animations
        float _timer;
        public event PickAnimationFinished PickAnimationCompleteListener;

        /// <summary>
        /// Stored by Undo so MovePlayerToPreviousTile, run later as a tween callback, can reuse
        /// them.
        /// </summary>
        VO.TileVO _destinationTileVO;
        SwipeDirection _direction;
        /// <summary>
        /// Parent of the picker before it was attached to the player; Undo restores it.
        /// </summary>
        Transform _colorPickerParentTileTransform;
        bool _hasStick;

        public int GetColor()
        {
            return Color;
        }

        private void Awake()
        {
            _audioSource = GetComponent<AudioSource>();
            _animationComponent = GetComponentInChildren<Animator>();
            _animationComponent.Play("Idle");
            _boardCoordinate = new Assets.Scripts.Game.VO.BoardCoordinate();
        }

        private void Start()
        {
            // Read once here, so a sound setting changed later is not seen by this instance.
            _isSoundEnabled = FindObjectOfType<UserData>().IsSoundEnabled;
            // Yaw 270 is the same facing RotateCharacter uses for Left.
            transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
        }

        public void UpdatePosition(Assets.Scripts.Game.VO.TileVO tile)
        {
            _boardCoordinate.X = tile.X;
            _boardCoordinate.Y = tile.Y;
            // Snaps at once with no tween, unlike the move methods.
            transform.position = tile.Obj.transform.position + new Vector3(0f, DefaultPlayerPosition, 0f);
        }

        private void Update()
        {
            // The timer only grows while idle; after 10 s it restarts and a special animation
            // plays. Every move resets it.
            if (!_isMoving)
            {
                _timer += Time.deltaTime;
            }

            if (_timer > 10f)
            {
                _timer = 0f;
                PlaySpecialAnimation();
            }
        }

        public Assets.Scripts.Game.VO.BoardCoordinate GetBoardCoordinates()
        {
            return _boardCoordinate;
        }

        public void Respawn(Assets.Scripts.Game.VO.TileVO respawnTile)
        {
            // Destroyed here because ResetColor only drops the reference.
            if (_colorPicker)
            {
                Destroy(_colorPicker);
            }

            ResetColor();
            _hasStick = false;
            _animationComponent.Play("Idle");
            //scale to 1
            transform.localScale = Vector3.one;
            //rotate 270 on y axis
            transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));

            UpdatePosition(respawnTile);
        }

        public void Colorize(int playerColor)
        {
            Color = playerColor;
        }

        public void ResetColor()
        {
            // Clears the reference and the colour but leaves the object alive; callers destroy it
            // or take it over.
            _colorPicker = null;
            Color = 0;
        }

        public void PlayIdleAnimation()
        {
            StopAnimations();

            // Priority is stick, then picker, then plain idle.
            if (_hasStick)
            {
                _animationComponent.Play("StickIdle");
            }
            else if (_colorPicker != null)
            {
                _animationComponent.Play("PickIdle");
            }
            else
            {
                _animationComponent.Play("Idle");
            }
        }

        public bool IsPlayerInAction()
        {
            return _isMoving;
        }

        public void SetIsMoving(bool isMoving)
        {
            _timer = 0f;
            _isMoving = isMoving;
        }

        public void PickColorPicker(GameObject colorPicker, VO.TileVO tile, SwipeDirection direction)
        {
            if (_isSoundEnabled)
            {
                _audioSource.PlayOneShot(MoveSound);
            }

            StopAnimations();
            // GoToNextTile runs before _colorPicker is assigned below, so MovePlayer picks Walk,
            // or PickWalk only if a picker was already held.
            SetIsMoving(true);
            GoToNextTile(tile, direction, PickListener);
            _colorPicker = colorPicker;
            Colorize(tile.Type);
        }

        public void PickListener()
        {
            if (_isSoundEnabled)
            {
                _audioSource.PlayOneShot(PickSound);
            }

            _animationComponent.Play("Pick");

            if (PlayerMoveListener != null)
            {
                // Raised on landing, before the picker is attached.
                PlayerMoveListener.Invoke(_boardCoordinate);
            }

            Sequence seq = DOTween.Sequence();
            // Waits 0.65 × 0.8333 ≈ 0.542 s so the Pick animation plays before the object is
            // reparented.
            seq.SetDelay(0.65f * _speedScale).OnComplete(AnimatePickItem);
        }

        void AnimatePickItem()
        {
            _colorPickerParentTileTransform = _colorPicker.transform.parent; //Save color picker to be return when undo called
            // Once parented to the placeholder, the picker follows the player's movement.
            _colorPicker.transform.SetParent(PickerPlaceholder);
            // Moving is cleared only now, so the player stays in action through the whole pick.
            SetIsMoving(false);

            if (PickAnimationCompleteListener != null)
            {
                PickAnimationCompleteListener.Invoke();
            }
        }

        public void StopAnimations()
        {
        }

        public void PutColorPickerToPosition(VO.TileVO tile, SwipeDirection direction)
        {
            _timer = 0f;

            if (_isSoundEnabled)
            {
                _audioSource.PlayOneShot(MoveSound);
            }

            StopAnimations();
            SetIsMoving(true);

            // The tile's Controller must be a TileController, or this cast throws.
            _holeTileController = ((TileController)tile.Controller);

            // A hole whose type differs from the held colour marks the drop as wrong for
            // RemoveParticle and for the sound played on Undo; each drop sets it anew.
            _isWrongColor = tile.Type != Color;

            // Coordinate is set at the start of the move, as in MovePlayer.
            _boardCoordinate.X = tile.X;
            _boardCoordinate.Y = tile.Y;


            RotateCharacter(direction);

            transform.DOMoveZ(tile.Obj.transform.position.z, 0.5f * _speedScale).SetEase(Ease.Linear);
            transform.DOMoveX(tile.Obj.transform.position.x, 0.5f * _speedScale).SetEase(Ease.Linear);

            _animationComponent.Play("Put");

            // Called by name after 0.3 s, partway through the step (about 0.417 s at the default
            // scale).
            Invoke("PutAnimationCompleteListener", 0.3f);
        }

        void PutAnimationCompleteListener()
        {
            // Sink time equals the step duration.
            var delay = 0.5f * _speedScale;

            // The hole is marked a normal tile before its particle is removed.
            _holeTileController.GetModel().IsNormalTile = true;
            _holeTileController.RemoveParticle(delay, _isWrongColor);

            // Detached to world space so it stays over the hole, straightened, then sunk 1 unit
            // before RemoveColorPicker runs.
            _colorPicker.transform.parent = null;
            _colorPicker.transform.DORotate(Vector3.zero, 0.1f);

            _colorPicker.transform.DOLocalMoveY(-1f, delay).OnComplete(RemoveColorPicker) ;
        }

        public void RemoveColorPicker()
        {
            Destroy(_colorPicker);
            ResetColor();
            SetIsMoving(false);

            if (PlayerMoveListener != null)
            {
                // Raised after the picker is destroyed and the colour reset, so listeners see no
                // picker.
                PlayerMoveListener.Invoke(_boardCoordinate);
            }
        }

        void RotateCharacter(SwipeDirection direction)
        {
            // Each direction maps to a yaw turned over 0.2 s; any other value leaves rotation
            // alone.
            switch (direction)
            {
                case SwipeDirection.Down:
                    transform.DORotate(new Vector3(0f, 180f, 0f), 0.2f);
                    break;
                case SwipeDirection.Left:
                    transform.DORotate(new Vector3(0f, 270f, 0f), 0.2f);
                    break;
                case SwipeDirection.Up:
                    transform.DORotate(new Vector3(0f, 0f, 0f), 0.2f);
                    break;
                case SwipeDirection.Right:
                    transform.DORotate(new Vector3(0f, 90f, 0f), 0.2f);
                    break;
            }
        }

        public void GoAndShoot(VO.TileVO tile, SwipeDirection direction)
        {
            // Set directly, so the idle timer is not reset here; the step starts 0.2 s later while
            // Shoot plays from 10 % in.
            _isMoving = true;
            StartCoroutine(DelayedGotoNextTile(tile, direction, MoveComplete));
            _animationComponent.Play("Shoot", 0, 0.1f);

            if (_isSoundEnabled)
            {
                _audioSource.PlayOneShot(StickSound);
            }
        }

        IEnumerator DelayedGotoNextTile(VO.TileVO tile, SwipeDirection direction, Action onComplete)
        {
            yield return new WaitForSeconds(0.2f);
            GoToNextTile(tile, direction, onComplete);
        }

        public void SetStick(SwipeDirection direction)
        {
        }

        public void GoToNextTile(VO.TileVO tile, SwipeDirection direction)
        {
            GoToNextTile(tile, direction, MoveComplete);
        }

        public void GoToNextTile(VO.TileVO tile, SwipeDirection direction, Action onComplete)
        {
            _hasStick = false;

            MovePlayer(tile, direction);
            transform.DOMoveZ(tile.Obj.transform.position.z, 0.5f * _speedScale).SetEase(Ease.Linear);
            // Both tweens share duration and ease, so completing on X means the step has finished.
            transform.DOMoveX(tile.Obj.transform.position.x, 0.5f * _speedScale).SetEase(Ease.Linear).OnComplete(() =>
            {
                onComplete();
            });

            // Slide tiles add a hop: up 0.3 and back, 0.2 s each way, starting 0.2 s in.
            if (tile.Type == VO.TileType.Slide)
            {
                // Local Y moves, so this hop works relative to the parent.
                transform.DOLocalMoveY(0.3f, 0.2f).SetLoops(2, LoopType.Yoyo).SetDelay(0.2f);
            }
        }

        private void MovePlayer(VO.TileVO tile, SwipeDirection direction)
        {
            _timer = 0f;

            if (_isSoundEnabled)
            {
                _audioSource.PlayOneShot(MoveSound);
            }

            _boardCoordinate.X = tile.X;
            _boardCoordinate.Y = tile.Y;

            RotateCharacter(direction);
            SetIsMoving(true);

            // A running Shoot keeps playing instead of being replaced by a walk animation.
            if (_animationComponent.GetCurrentAnimatorStateInfo(0).IsName("Shoot"))
            {
                return;
            }

            if (_colorPicker != null)
            {
                _animationComponent.Play("PickWalk");
            }
            else
            {
                _animationComponent.Play("Walk");
            }
        }

        public void PlayCantMoveAnimation(SwipeDirection direction)
        {
            // Turns and plays half a walk cycle, but changes no coordinate and no moving flag.
            _timer = 0f;

            RotateCharacter(direction);

            if (_colorPicker != null)
            {
                _animationComponent.Play("PickWalk", 0, 0.5f);
            }
            else
            {
                _animationComponent.Play("Walk", 0, 0.5f);
            }
        }

        public void MoveComplete()
        {
            SetIsMoving(false);

            if (PlayerMoveListener != null)
            {
                PlayerMoveListener.Invoke(_boardCoordinate);
            }
        }

        /// <summary>
        /// Destroys the whole game object, not just this component.
        /// </summary>
        public void Destroy()
        {
            Destroy(gameObject);
        }

        public bool HasColorPicker()
        {
            return _colorPicker != null;
        }

        public void PlayLoseAnimation()
        {
            ScaleDownGameObject();
        }

        public void ScaleDownGameObject()
        {
            // The moving flag stays set, which stops the idle timer.
            SetIsMoving(true);
            _animationComponent.Play("Fall");

            Sequence seq = DOTween.Sequence();
            // After a 0.1 s delay the scale shrinks over 0.4 s; the Y drop starts at 0.1 s and
            // lasts 0.9 s, so the listener fires about 1.1 s after the call.
            seq.SetDelay(0.1f).Append(transform.DOScale(0f, 0.4f)).Insert(0.1f, transform.DOLocalMoveY(-1f, 0.9f)).OnComplete(FallAnimationComplete);
        }

        public void FallAnimationComplete()
        {
            if (LoseAnimationCompleteListener != null)
            {
                LoseAnimationCompleteListener.Invoke();
            }
        }

        public GameObject GetColorPicker()
        {
            // Hands the picker to the caller and clears the player's hold without destroying it.
            GameObject tempColorPicker = _colorPicker;
            ResetColor();
            return tempColorPicker;
        }

        void PlaySpecialAnimation()
        {
            // Plays only without a picker; each animation has about a one-in-three chance.
            if (!HasColorPicker())
            {
                var random = UnityEngine.Random.value;
                if (random < 0.33f)
                {
                    _animationComponent.Play("Guitar");
                }
                else if (random < 0.66f)
                {
                    _animationComponent.Play("Selfie");
                }
                else
                {
                    _animationComponent.Play("Jungle");
                }
            }
        }

        public void Undo(VO.TileVO destinationTile, SwipeDirection direction, VO.TileVO currentTile)
        {
            _destinationTileVO = destinationTile;
            _direction = direction;

            // Taken only when a picker is held, the current tile is a picker tile and its type
            // matches the held colour; otherwise the player just walks back.
            if (HasColorPicker() && currentTile.Type == Color && currentTile.IsColorPicker)
            {
                _animationComponent.Play("PutUndo");

                // _isWrongColor is left over from the last put, so the sound marks undoing a
                // wrong-colour drop.
                if (_isSoundEnabled && _isWrongColor)
                {
                    _audioSource.PlayOneShot(PickSound);
                }

                PutColorPickerBack(_colorPickerParentTileTransform);
            }
            else
            {
                GoToNextTile(_destinationTileVO, _direction);
            }
        }

        public void PutColorPickerBack(Transform parent)
        {
            _colorPicker.transform.SetParent(parent);
            _colorPicker.transform.DORotate(Vector3.zero, 0.2f);
            // The move back starts only once the picker has settled at its parent's origin.
            _colorPicker.transform.DOLocalMove(Vector3.zero, 0.2f).OnComplete(MovePlayerToPreviousTile);
        }

        public void MovePlayerToPreviousTile()
        {
            // Cleared only now, so HasColorPicker stays true during the 0.2 s return tween.
            ResetColor();
            GoToNextTile(_destinationTileVO, _direction);
        }

    }
}
