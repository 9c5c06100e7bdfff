/*
 * Runs one grid puzzle level: it builds tile objects from a LevelVO, tracks the player's route
 * across them, and moves color balls toward matching holes. CreateLevel must run first; it fills
 * the coordinate grid and the id map that every later lookup uses, makes the start tile current
 * and derives the solution path. SetCurrentTile and Undo keep a step history whose last entry is
 * always the current tile, and compare each step with the solution to drive hint particles. Tile
 * controllers report slides, bridges, teleports, hints, solved holes and the exit back through
 * subscribed handlers, which this class forwards as its own events. RestoreLevel returns the same
 * level to its starting state without rebuilding it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.Game.VO;
using DG.Tweening;
using UnityEngine;


namespace Scripts.Game
{
    public class BoardController : MonoBehaviour
    {
        public GameObject TileGameObject;
        public GameObject ExitTileGameObject;
        public GameObject HintParticle;

        /// <summary>
        /// Set by CreateLevel and never cleared afterwards; IsActive only checks it for null.
        /// </summary>
        private LevelVO _levelVO;
        /// <summary>
        /// Every tile in the level, including the exit, keyed by tile Id; used to resolve BindIDs
        /// and solution ids.
        /// </summary>
        private Dictionary<int, TileVO> _levelTileMap;
        /// <summary>
        /// Grid indexed as [X, Y] with Width by Height cells; a cell with no tile stays null, so
        /// every neighbour lookup checks for null as well as bounds.
        /// </summary>
        private TileVO[,] _tiles;
        /// <summary>
        /// Route history in visit order; the last entry is always _currentTile, and undo and slide
        /// or teleport handling read the entries before it.
        /// </summary>
        private List<TileVO> _tilesStepList;
        private ExitTileController _finishTileController;

        private TileVO _startTile;
        private TileVO _currentTile;
        private GameObject _levelContainer;
        /// <summary>
        /// Stays true while every step has matched _correctPathIds; hint particles are shown only
        /// while it holds.
        /// </summary>
        private bool _isOriginalPath;
        /// <summary>
        /// Number of color-hole tiles counted by CreateTile; IsPuzzleSolved compares _currentPuzzle
        /// with it.
        /// </summary>
        private int _totalPuzzles;
        private int _totalHintChunks;
        /// <summary>
        /// Index into _hintPathList of the segment that hints should follow; it advances each time
        /// a puzzle is solved or a ball is shot without reaching a hole.
        /// </summary>
        private int _currentHintPathIndex;
        private int _currentPuzzle;

        public AudioClip TileDownSound;
        public AudioClip ExitLiftSound;
        public AudioClip ShootShaibaSound;
        public Transform HintButtonTransform;

        private AudioSource _audioSource;
        private bool _isSoundEnabled;

        private List<TileVO> _teleportTiles;
        /// <summary>
        /// Points from the current tile up to the first teleport on the hint segment, flattened to
        /// y = 0; filled by SetHintTiles.
        /// </summary>
        private Vector3[] _hintTilesPositions;
        /// <summary>
        /// Remaining hint points, starting at the segment's last teleport tile, drawn as a second
        /// particle path.
        /// </summary>
        private Vector3[] _hintTilesPositionsAfterTeleport;
        private bool _isHintEnabled;

        /// <summary>
        /// Tile ids along the solution, where index n is the tile expected after n steps; empty
        /// when the start tile has no solution data.
        /// </summary>
        private List<int> _correctPathIds;
        private List<GameObject> _hintParticles;
        /// <summary>
        /// One list of tiles per solution segment, built by SetCorrectPathIds; SetHintTiles reads
        /// the entry at _currentHintPathIndex.
        /// </summary>
        private List<List<TileVO>> _hintPathList;
        private int _currentStepNumber;
        private System.Array[] _hintTilesPositionsChunks;
        private int RECEIVED_HINT_TWEEN_HEIGHT = 6;

        private ColorBallVO _currentColorBall;
        public bool HasHintTile;

        public delegate void StartTileLiftComplete();

        public delegate void DestroyLevelComplete();

        public delegate void PreviousTileActivatedAction();

        public delegate void RestoreBoardComplete();

        public delegate void LevelComplete();

        public delegate void SlideEvent();

        public delegate void HintReceivedAction();

        public delegate void PuzzleSolvedAction();

        public delegate void TeleportEvent(TileVO tile);

        public event DestroyLevelComplete DestroyLevelCompleteListener;
        public event PreviousTileActivatedAction PreviousTileActivatedListener;
        public event RestoreBoardComplete RestoreBoardCompleteListener;
        public event LevelComplete LevelCompleteListener;
        public event SlideEvent SlideListener;
        public event HintReceivedAction HintReceivedListener;
        public event TeleportEvent TeleportEventListener;
        public event StartTileLiftComplete StartTileLiftCompleteListener;

        public event PuzzleSolvedAction PuzzleSolvedListener;

        /// <summary>
        /// True once every color hole has been solved; with no color holes in the level it is
        /// already true at step zero.
        /// </summary>
        public bool IsPuzzleSolved
        {
            get { return _currentPuzzle == _totalPuzzles; }
        }

        public bool IsOriginalPath()
        {
            return _isOriginalPath;
        }

        /// <summary>
        /// Reads the sound setting once, so a UserData object must exist in the scene when this
        /// component wakes.
        /// </summary>
        private void Awake()
        {
            _correctPathIds = new List<int>();
            _isSoundEnabled = FindObjectOfType<UserData>().IsSoundEnabled;
            _audioSource = GetComponent<AudioSource>();
            _tilesStepList = new List<TileVO>();
        }


        public int StepNumber
        {
            get { return _currentStepNumber; }
        }

        private void StopHintAnimation()
        {
            _isHintEnabled = false;
        }

        /// <summary>
        /// Order matters here: the container must exist before CreateTile parents tiles to it,
        /// every tile must exist before teleport colors resolve bound ids, and CreateTile must have
        /// made the start tile current before SetCorrectPathIds walks from it. The level therefore
        /// needs exactly the start and exit tiles that the later calls read.
        /// </summary>
        public void CreateLevel(LevelVO levelVO)
        {
            HasHintTile = false;
            _isOriginalPath = true;

            _levelVO = levelVO;
            _currentStepNumber = 0;

            _levelContainer = new GameObject();
            _levelContainer.name = "BoardContainer";
            // The whole board is turned -45 degrees about Y, so tile grid axes and world axes
            // differ.
            _levelContainer.transform.rotation = Quaternion.Euler(0, -45, 0);

            _currentHintPathIndex = 0;
            _currentPuzzle = 0;
            _totalPuzzles = 0;

            _isHintEnabled = false;
            _tiles = new TileVO[_levelVO.Width, _levelVO.Height];
            _levelTileMap = new Dictionary<int, TileVO>();
            _tilesStepList.Clear();
            _teleportTiles = new List<TileVO>();

            foreach (TileVO tile in _levelVO.Tiles)
            {
                CreateTile(tile);
            }
            SetTeleportTileColors();
            // At this point _currentTile is the start tile, which CreateTile appended to the step
            // list.
            if (_currentTile.NextSolutionTileVOList != null) SetCorrectPathIds();

            _finishTileController.SetTotalPuzzles(_totalPuzzles);
        }

        /// <summary>
        /// Deactivates every non-exit tile and then destroys the container, which takes all tile
        /// objects parented to it.
        /// </summary>
        public void DestroyLevel()
        {
            StopHintAnimation();
            foreach (TileVO tile in _levelTileMap.Values)
            {
                if (tile.Type != TileType.Exit)
                {
                    tile.Controller.Deactivate();
                }
            }

            Destroy(_levelContainer);
        }

        public void SetCurrentColorBall(ColorBallVO colorBall)
        {
            _currentColorBall = colorBall;
        }


        /// <summary>
        /// Moves the ball on the given tile along a direction until the next tile is missing,
        /// inactive, holds a ball or is not passable. Passable tiles are Normal, Extra or flagged
        /// IsNormalTile. Returns true only when the ball falls into a hole of its own color right
        /// after that run. Example: ball at (2,2) shot Right over empty normal tiles (3,2) and
        /// (4,2) into a matching hole at (5,2): tilesNumber is 2, the tween takes 0.2 + 0.15 * 2 =
        /// 0.5 s after a 0.4 s delay, and the method returns true.
        /// </summary>
        public bool ShootColorBall(TileVO tile, SwipeDirection direction)
        {
            float SHOOT_SOUND_DELAY = 0.4f;
            float BALL_MOVING_DURATION = .2f;

            ColorBallVO colorBall = tile.Controller.GetColorBall();
            TileVO nextTile = GetNextTile(tile, direction);
            // When the loop runs zero times, lastTile stays the first neighbour returned by
            // GetNextTile.
            TileVO lastTile = nextTile;
            int tilesNumber = 0;
            while (nextTile != null && (nextTile.Type == TileType.Normal || nextTile.Type == TileType.Extra || nextTile.IsNormalTile)
                                   && nextTile.Controller.IsActive() && nextTile.Controller.GetColorBall() == null)
            {
                tilesNumber++;
                lastTile = nextTile;
                nextTile = GetNextTile(nextTile, direction);
            }
            // Played after the same 0.4 s delay as the ball tween, so the sound starts with the
            // movement.
            Invoke("PlayShootSound", SHOOT_SOUND_DELAY);

            ((TileController)tile.Controller).SetColorBall(null);
            colorBall.tile = lastTile;
            // A hole accepts the ball only when its Type equals the ball's Color; the puzzle count
            // is raised separately through SolvePuzzle, subscribed on each color hole's
            // controller.
            if (nextTile != null && nextTile.IsColorHole && nextTile.Type == colorBall.Color)
            {
                lastTile = nextTile;
                ((TileController)lastTile.Controller).SetColorBall(null);
                colorBall.gameObject.transform.DOMove(lastTile.Obj.transform.position, (BALL_MOVING_DURATION + 0.15f*tilesNumber))
                    .SetEase(Ease.OutExpo).SetDelay(SHOOT_SOUND_DELAY).OnComplete(()=> PutColorBallInHole(colorBall, lastTile.Controller));
                return true;
            }
            colorBall.gameObject.GetComponent<RotateController>().Rotate();
            // The tile the ball left becomes passable, so later shots and neighbour checks can run
            // across it.
            tile.IsNormalTile = true;
            colorBall.gameObject.transform.DOMove(lastTile.Obj.transform.position, (BALL_MOVING_DURATION + 0.15f*tilesNumber))
                    .SetEase(Ease.OutCirc).SetDelay(SHOOT_SOUND_DELAY);
            ((TileController)lastTile.Controller).SetColorBall(colorBall);
            colorBall.gameObject.GetComponent<RotateController>().Stop();
            // A shot that stops short of a hole also ends the hint display and moves hints to the
            // next segment before raising PuzzleSolvedListener; false tells the caller the ball
            // did not reach a hole.
            StopCoroutine("CreateHintParticles");
            _isHintEnabled = false;
            _currentHintPathIndex++;
            if (PuzzleSolvedListener != null) PuzzleSolvedListener();
            
            return false;
        }

        private void PlayShootSound()
        {
            if (_isSoundEnabled)
                _audioSource.PlayOneShot(ShootShaibaSound);
        }

        /// <summary>
        /// Sinks the ball to y = -1 over 0.2 s and destroys it afterwards; the hole is then flagged
        /// IsNormalTile so later moves and shots can treat it as an ordinary tile.
        /// </summary>
        private void PutColorBallInHole(ColorBallVO colorBall, ITileController holeTileController)
        {
            colorBall.gameObject.GetComponent<RotateController>().Stop();
            colorBall.gameObject.transform.DOMoveY(-1, 0.2f).OnComplete(() =>
            {
                Destroy(colorBall.gameObject);
            });
            ((TileController)holeTileController).GetModel().IsNormalTile = true;
            ((TileController)holeTileController).RemoveParticle(0.2f, false);
           
        }

        /// <summary>
        /// Looks for a color ball next to the current tile that can be pushed away from it,
        /// checking Left, Right, Down and Up in that order and returning the first match. The tile
        /// two cells away must be active and either passable or a hole matching the ball's color.
        /// Example: current tile (3,1), ball on (2,1), active normal tile on (1,1) gives Left.
        /// Because &amp;&amp; binds tighter than ||, the hole test and its color test form one
        /// alternative.
        /// </summary>
        public bool CheckForNeighbourColorBall(out SwipeDirection direction)
        {
            TileVO tile = _currentTile;

            if (tile.X - 1 >= 0)
            {
                if (_tiles[tile.X - 1, tile.Y] != null && _tiles[tile.X - 1, tile.Y].Controller.GetColorBall() != null)
                {
                    if (tile.X - 2 >= 0 && _tiles[tile.X - 2, tile.Y] != null)
                    {
                        if ((_tiles[tile.X - 2, tile.Y].Type == TileType.Normal ||  _tiles[tile.X - 2, tile.Y].Type == TileType.Extra || _tiles[tile.X - 2, tile.Y].IsNormalTile  ||
                            _tiles[tile.X - 2, tile.Y].IsColorHole && _tiles[tile.X - 2, tile.Y].Type == _tiles[tile.X - 1, tile.Y].Controller.GetColorBall().Color)
                            && _tiles[tile.X - 2, tile.Y].Controller.IsActive())
                        {
                            direction = SwipeDirection.Left;
                            return true;
                        }
                    }
                }
            }

            if (tile.X + 1 < _levelVO.Width)
            {
                if (_tiles[tile.X + 1, tile.Y] != null && _tiles[tile.X + 1, tile.Y].Controller.GetColorBall() != null)
                {
                    if (tile.X + 2 < _levelVO.Width && _tiles[tile.X + 2, tile.Y] != null)
                    {
                        if ((_tiles[tile.X + 2, tile.Y].Type == TileType.Normal || _tiles[tile.X + 2, tile.Y].Type == TileType.Extra || _tiles[tile.X + 2, tile.Y].IsNormalTile ||
                            _tiles[tile.X + 2, tile.Y].IsColorHole && _tiles[tile.X + 2, tile.Y].Type == _tiles[tile.X + 1, tile.Y].Controller.GetColorBall().Color))
                        {
                           if (_tiles[tile.X + 2, tile.Y].Controller.IsActive())
                            {
                                 direction = SwipeDirection.Right;
                            return true;
                            }
                         }
                    }
                }
            }

            if (tile.Y - 1 >= 0)
            {
                if (_tiles[tile.X, tile.Y - 1] != null && _tiles[tile.X, tile.Y - 1].Controller.GetColorBall() != null)
                {
                    if (tile.Y - 2 >= 0 && _tiles[tile.X, tile.Y - 2] != null)
                    {
                        if ((_tiles[tile.X, tile.Y - 2].Type == TileType.Normal || _tiles[tile.X, tile.Y - 2].Type == TileType.Extra || _tiles[tile.X, tile.Y - 2].IsNormalTile ||
                            _tiles[tile.X, tile.Y - 2].IsColorHole && _tiles[tile.X, tile.Y - 2].Type == _tiles[tile.X, tile.Y - 1].Controller.GetColorBall().Color)
                            && _tiles[tile.X, tile.Y - 2].Controller.IsActive())
                        {
                            direction = SwipeDirection.Down;
                            return true;
                        }
                    }
                }
            }

            if (tile.Y + 1 < _levelVO.Height)
            {
                if (_tiles[tile.X, tile.Y + 1] != null && _tiles[tile.X, tile.Y + 1].Controller.GetColorBall() != null)
                {
                    if (tile.Y + 2 < _levelVO.Height && _tiles[tile.X, tile.Y + 2] != null)
                    {
                        if (_tiles[tile.X, tile.Y + 2].Type == TileType.Normal || _tiles[tile.X, tile.Y + 2].Type == TileType.Extra || _tiles[tile.X, tile.Y + 2].IsNormalTile ||
                            _tiles[tile.X, tile.Y + 2].IsColorHole && _tiles[tile.X, tile.Y + 2].Type == _tiles[tile.X, tile.Y + 1].Controller.GetColorBall().Color)
                        {
                            if (_tiles[tile.X, tile.Y + 2].Controller.IsActive())
                            {
                                direction = SwipeDirection.Up;
                                return true;
                            }
                        }
                    }
                }
            }

            // With no pushable ball found, direction is None and the result is false.
            direction = SwipeDirection.None;
            return false;
        }
   


        /// <summary>
        /// Resets tiles, the exit and hint particles in place and rebuilds the step history from
        /// the start tile alone. The solution path and hint segments from CreateLevel are kept, and
        /// hints restart at the first segment.
        /// </summary>
        public void RestoreLevel()
        {
            _currentStepNumber = 0;
            StopHintAnimation();

            foreach (TileVO tile in _levelTileMap.Values)
            {
                if (tile.Type == TileType.Exit)
                    tile.Obj.GetComponent<ExitTileController>().RestoreTile();
                else
                    tile.Controller.ResetTile();
            }
            if (_hintParticles != null)
            {
                foreach (var particle in _hintParticles)
                {
                    if (particle != null)
                    {
                        particle.transform.DOKill();
                        Destroy(particle);
                    }
                }
                _hintParticles.Clear();
            }

            _tilesStepList.Clear();
            AppendTileToList(_startTile);
            _finishTileController.RestoreTile();
            _currentHintPathIndex = 0;
            _currentPuzzle = 0;
            _isOriginalPath = true;
            SetTeleportTileColors();
        }

        /// <summary>
        /// Keeps _currentTile equal to the last entry of the step history; every forward step goes
        /// through here.
        /// </summary>
        private void AppendTileToList(TileVO tile)
        {
            _currentTile = tile;
            _tilesStepList.Add(tile);
        }

        /// <summary>
        /// Only raises RestoreBoardCompleteListener when someone is subscribed.
        /// </summary>
        public void onActivate()
        {
            if (RestoreBoardCompleteListener != null)
            {
                RestoreBoardCompleteListener();
            }
        }

        public int GetTotalPuzzlesNumber()
        {
            return _totalPuzzles;
        }

        /// <summary>
        /// Creates the scene object for one tile, links model and controller both ways and records
        /// the tile in the grid and the id map. Non-exit tiles subscribe this board to the trigger
        /// that matches their type, and color holes are counted and subscribed separately, since a
        /// hole can have any Type. A repeated Id makes Dictionary.Add throw, and a repeated
        /// coordinate overwrites the earlier grid cell.
        /// </summary>
        private void CreateTile(TileVO tile)
        {
            if (tile.Type != TileType.Exit)
            {
                GameObject tileGameObject = Instantiate(TileGameObject);

                var controller = tileGameObject.GetComponent<TileController>();
                tileGameObject.transform.SetParent(_levelContainer.transform);

                tile.Obj = tileGameObject;
                tile.Controller = controller;
                controller.SetModel(tile);

                switch (tile.Type)
                {
                    case TileType.Start:
                        _startTile = tile;
                         // The start tile becomes the current tile and the first history entry.
                         AppendTileToList(_startTile);
                         break;
                    case TileType.Slide:
                        controller.SlideTriggerListener += SlideTriggerListener;
                        break;
                    case TileType.Hint:
                        HasHintTile = true;
                        controller.HintCollectTriggerListener += HintCollectTriggerListener;
                        break;
                    case TileType.Bridge:
                       controller.BridgeTriggerListener += BridgeTriggerListener;
                        break;
                    case TileType.Teleport:
                        _teleportTiles.Add(tile);
                        controller.TeleportTriggerListener += TeleportTriggerListener;

                        break;
                }
                if (tile.IsColorHole)
                {
                    _totalPuzzles += 1;
                    controller.PuzzleSolvedListener += SolvePuzzle;
                }
            }
            else
            {
                GameObject tileGameObject = Instantiate(ExitTileGameObject);
                var column =  tileGameObject.GetComponent<ExitTileController>().Column;
                column.GetComponent<Renderer>().material = TileController.ColumnMaterial;
                tileGameObject.transform.position = new Vector3(tile.X, 0, tile.Y);
                tileGameObject.transform.SetParent(_levelContainer.transform);
                tile.Obj = tileGameObject;
                _finishTileController = tileGameObject.GetComponent<ExitTileController>();
                _finishTileController.SetTexture(TileController.FinishMaterial, TileController.FinishBlockMaterial);
                _finishTileController.LiftUpListener += FinishTriggerListener;
                tile.Controller = _finishTileController;
            }

            _tiles[tile.X, tile.Y] = tile;
            _levelTileMap.Add(tile.Id, tile);
        }

        /// <summary>
        /// Records a move onto a tile, or steps back one tile when isUndo is set. A forward move
        /// appends the tile and deactivates the one left behind. An undo drops the last history
        /// entry and the new last entry becomes current, so the tile argument is not used then. The
        /// step count moves by one either way before the path check. With execute set, the tile's
        /// own action runs last, after the board state is updated.
        /// </summary>
        public void SetCurrentTile(TileVO tile, bool execute, bool isUndo)
        {
            if (_isSoundEnabled)
                _audioSource.PlayOneShot(TileDownSound);

            if (!isUndo)
            {
                AppendTileToList(tile);
                DeactivatePreviousTile();
            }
            else
            {
                _tilesStepList.RemoveAt(_tilesStepList.Count - 1);
                _currentTile = _tilesStepList[_tilesStepList.Count - 1];
            }

            _currentStepNumber += isUndo ? -1 : 1;
            if (_correctPathIds.Count > 0)
            {
                // Position n in _correctPathIds is the tile expected after n steps. The first step
                // off it clears _isOriginalPath for good, until RestoreLevel sets it again. Undo
                // lowers the step count, so the check after an undo looks one index back.
                if (_isOriginalPath && _currentStepNumber < _correctPathIds.Count && _currentTile.Id != _correctPathIds[_currentStepNumber])
                {
                    _isOriginalPath = false;
                }

                // While hints are shown, leaving the solution stops them and destroys live
                // particles; staying on it recomputes the hint points from the new current tile.
                if (_isHintEnabled)
                {
                    if (!_isOriginalPath)
                    {
                        _isHintEnabled = false;
                        if (_hintParticles != null)
                        {
                            foreach (var particle in _hintParticles)
                            {
                                if (particle != null)
                                {
                                    particle.transform.DOKill();
                                    Destroy(particle);
                                }
                            }
                            _hintParticles.Clear();
                        }
                    }
                    else
                    {
                        SetHintTiles();
                    }
                }
            }

            if (execute)
            {
                _currentTile.Controller.Execute();
            }
        }

        /// <summary>
        /// Returns the neighbour one cell away in the direction: Right is X + 1, Left X - 1, Up Y +
        /// 1, Down Y - 1. The exit tile is returned whether active or not; other tiles only when
        /// active. Out of bounds, empty cells and inactive tiles give null. With None, the
        /// coordinates do not change, so the tile itself is returned if active.
        /// </summary>
        public TileVO GetNextTile(TileVO tile, SwipeDirection direction)
        {
            int x = tile.X;
            int y = tile.Y;
            switch (direction)
            {
                case SwipeDirection.Right:
                    x += 1;
                    break;
                case SwipeDirection.Left:
                    x -= 1;
                    break;
                case SwipeDirection.Up:
                    y += 1;
                    break;
                case SwipeDirection.Down:
                    y -= 1;
                    break;
            }
            if (x >= 0 && y >= 0 && x < _levelVO.Width && y < _levelVO.Height && _tiles[x, y] != null)
            {
                if (_tiles[x, y].Type == TileType.Exit)
                {
                    return _tiles[x, y];
                }
                if (_tiles[x, y].Controller.IsActive())
                {
                    return _tiles[x, y];
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Follows slide tiles in the same direction until a tile that is not a slide. Example: a
        /// slide at (2,0) then a normal tile at (3,0), moving Right from (1,0), returns (3,0); if
        /// the cell after a slide gives null, the result is null.
        /// </summary>
        public TileVO CheckTileByDirection(TileVO tile, SwipeDirection direction)
        {
            TileVO nextTile = GetNextTile(tile, direction);
            if (nextTile != null)
            {
                if (nextTile.Type == TileType.Slide)
                    return CheckTileByDirection(nextTile, direction);
            }
            return nextTile;
        }
        /// <summary>
        /// Needs at least two history entries; the exit tile is never deactivated here.
        /// </summary>
        public void DeactivatePreviousTile()
        {
            if (_tilesStepList[_tilesStepList.Count - 2].Type != TileType.Exit)
            {
                _tilesStepList[_tilesStepList.Count - 2].Controller.Deactivate();
            }
        }

        /// <summary>
        /// Reverses tile effects for the last move but does not shorten the history; SetCurrentTile
        /// with isUndo does that. The previous tile is reactivated with a callback that raises
        /// PreviousTileActivatedListener. A bridge resets its button and deactivates the tiles it
        /// bound, and a hint tile brings its color picker back. A held color ball moves to the
        /// current tile; otherwise tiles skipped by up to two slides, or the tile before a teleport
        /// pair, are reactivated.
        /// </summary>
        public void Undo()
        {
            if (_tilesStepList.Count > 1)
            {
                _tilesStepList[_tilesStepList.Count - 2].Controller.Activate(PreviousTileActivatedCallback);
                if (_currentTile.Type == TileType.Bridge)
                {
                    _currentTile.Controller.ResetButton();
                    foreach (int id in _currentTile.BindIDs)
                    {
                        if (_levelTileMap.ContainsKey(id))
                        {
                            _levelTileMap[id].Controller.Deactivate();
                        }
                    }
                }
                else if (_currentTile.Type == TileType.Hint)
                {
                    Debug.Log("Hint");
                    _currentTile.Controller.GetColorPicker().SetActive(true);
                    _currentTile.Controller.GetColorPicker().transform.DOLocalMoveY(0, 1);
                }

                if (_currentColorBall != null)
                {
                    Debug.Log("IsColorBall");
                    ((TileController)_currentColorBall.tile.Controller).SetColorBall(null);
                    ((TileController)_currentTile.Controller).SetColorBall(_currentColorBall);
                    _currentColorBall.gameObject.transform.DOMove(_currentTile.Obj.transform.position, 0.5f);
                }
                else if (_tilesStepList.Count > 2)
                {
                    // Reactivates the tile before a slide and, when that tile is a slide too, the
                    // tile before it as well; longer slide chains are not reached.
                    if (_tilesStepList[_tilesStepList.Count - 2].Type == TileType.Slide)
                    {
                        _tilesStepList[_tilesStepList.Count - 3].Controller.Activate(null);
                        if (_tilesStepList[_tilesStepList.Count - 3].Type == TileType.Slide)
                            _tilesStepList[_tilesStepList.Count - 4].Controller.Activate(null);
                    }
                    else if (_tilesStepList[_tilesStepList.Count - 1].Type == TileType.Teleport &&
                             _tilesStepList[_tilesStepList.Count - 2].Type == TileType.Teleport)
                    {
                        _tilesStepList[_tilesStepList.Count - 3].Controller.Activate(null);
                    }
                }
            }

        }

        private void PreviousTileActivatedCallback()
        {
            if (PreviousTileActivatedListener != null)
            {
                PreviousTileActivatedListener();
            }
        }

        /// <summary>
        /// Activates each bound tile that exists in the id map; each activation gets a callback
        /// that raises RestoreBoardCompleteListener through onBridgeActivate.
        /// </summary>
        private void BridgeTriggerListener(List<int> bindTileIDs)
        {
            foreach (int id in bindTileIDs)
            {
                if (_levelTileMap.ContainsKey(id))
                {
                    _levelTileMap[id].Controller.Activate(() => onBridgeActivate());
                }
            }
        }

        /// <summary>
        /// Only the first bound id is used as the destination; an id missing from the map throws
        /// KeyNotFoundException.
        /// </summary>
        private void TeleportTriggerListener(List<int> bindTileIDs)
        {
            TileVO tile = _levelTileMap[bindTileIDs[0]];
            if (TeleportEventListener != null)
            {
                TeleportEventListener(tile);
            }
        }

        public void onBridgeActivate()
        {
            if (RestoreBoardCompleteListener != null)
            {
                RestoreBoardCompleteListener();
            }
        }

        public void FinishTriggerListener()
        {
            if (LevelCompleteListener != null)
            {
                LevelCompleteListener();
            }
        }

        public void SlideTriggerListener()
        {
            if (SlideListener != null)
            {
                SlideListener();
            }
        }

        /// <summary>
        /// Reparents the current tile's color picker under the PopupManager object so it can fly to
        /// the hint button over 1 s, where it is hidden; HintReceivedListener is raised without
        /// waiting for that tween.
        /// </summary>
        public void HintCollectTriggerListener()
        {
            TileVO tile = _currentTile;
            tile.Controller.GetColorPicker().transform.SetParent(FindObjectOfType<PopupManager>().transform);
            tile.Controller.GetColorPicker().transform.DOMove(HintButtonTransform.position, 1)
                .OnComplete(() => {
                    tile.Controller.GetColorPicker().SetActive(false);
                });

            if (HintReceivedListener != null)
            {
                HintReceivedListener();
            }
        }

        public TileVO GetCurrentTile()
        {
            return _currentTile;

        }

        /// <summary>
        /// Passes every tile transform, the exit included, to the camera so it can compute a
        /// position that frames the board.
        /// </summary>
        public void AdjustBoardForCamera(CameraControl cameraControlComponent)
        {
            List<Transform> tiles = new List<Transform>();
            foreach (TileVO tileVO in _levelTileMap.Values)
            {
                tiles.Add(tileVO.Obj.transform);
            }
            cameraControlComponent.transform.position = cameraControlComponent.GetAdjustedPosition(tiles);
        }

        /// <summary>
        /// Runs when a color hole reports it is solved: hints stop, move to the next segment and
        /// the puzzle count rises. RemoveBlock is called on the exit for every solved hole.
        /// </summary>
        private void SolvePuzzle()
        {

            StopCoroutine("CreateHintParticles");
            _isHintEnabled = false;
            _currentHintPathIndex++;
            _currentPuzzle++;
            _finishTileController.RemoveBlock();
            if (PuzzleSolvedListener != null) PuzzleSolvedListener();
        }


        /// <summary>
        /// Positions must be set before the coroutine starts because the coroutine reads them; it
        /// is started by name so the StopCoroutine calls that use the same name can stop it.
        /// </summary>
        public void ActivateHint()
        {
            _isHintEnabled = true;
            SetHintTiles();
            StartCoroutine("CreateHintParticles");
        }

        /// <summary>
        /// Waits one frame end, then spawns a hint particle each second along the current hint path
        /// while hints stay enabled and the path has at least two points. The after-teleport path
        /// gets its own particle only when it has two or more points.
        /// </summary>
        private IEnumerator CreateHintParticles()
        {
            yield return new WaitForEndOfFrame();
            _hintParticles = new List<GameObject>();
            while (_isHintEnabled && _hintTilesPositions.Length > 1)
            {
                TweenHintParticle(_hintTilesPositions);
                if(_hintTilesPositionsAfterTeleport.Length > 1)
                    TweenHintParticle(_hintTilesPositionsAfterTeleport);
                yield return new WaitForSeconds(1f);
            }
            _isHintEnabled = false;
        }

        /// <summary>
        /// The particle follows the points with linear segments at 0.3 s per point, so four points
        /// take 1.2 s, and it removes itself from the list and the scene when the path ends.
        /// </summary>
        private void TweenHintParticle(Vector3[] positions)
        {
            GameObject particle = Instantiate(HintParticle, _currentTile.Obj.transform.position, Quaternion.identity);
            particle.transform.position = positions[0];
            particle.transform.DOLocalPath(positions, positions.Length * 0.3f, PathType.Linear, PathMode.TopDown2D, 10).OnComplete(
                        () =>
                        {
                            RemoveParticle(particle);
                        }
                        );
            _hintParticles.Add(particle);
        }

        private void RemoveParticle(GameObject particle)
        {
            Destroy(particle);
            _hintParticles.Remove(particle);
        }

        /// <summary>
        /// Builds hint points from the current tile along the active hint segment. Example: segment
        /// [A, B, T1, T2, C] with teleports T1 and T2 and current tile A: currentIndex becomes 1
        /// and teleportTileIndex is 3, the last teleport found, so the first path is A, B, T1 and
        /// the second T2, C. If the current tile is not in the segment, both paths start at the
        /// segment's first tile after the current one.
        /// </summary>
        private void SetHintTiles()
        {
            List<TileVO> correctPathTiles = _hintPathList[_currentHintPathIndex];
            int currentIndex = -1;
            int teleportTileIndex = 0;
            for (int i = 0; i < correctPathTiles.Count; i++)
            {

                if (_currentTile == correctPathTiles[i])
                {
                    currentIndex = i;
                }

                if (correctPathTiles[i].Type == TileType.Teleport)
                {
                    teleportTileIndex = i;
                }
            }
            // After this, currentIndex points at the first tile still ahead, or 0 when the current
            // tile was not found.
            currentIndex++;
            int lastIndex = correctPathTiles.Count;

            if(teleportTileIndex > currentIndex) 
                lastIndex = teleportTileIndex;


            // When the current tile is the segment's last entry there is nothing left to show, so
            // the arrays from the previous call stay in use.
            if (correctPathTiles.Count - currentIndex == 0)
            {
                return;
            }

            _hintTilesPositions = new Vector3[lastIndex - currentIndex + 1];
            _hintTilesPositions[0] = new Vector3(_currentTile.Obj.transform.position.x, 0, _currentTile.Obj.transform.position.z);
            int pointIndex = 1;
            for (int i = currentIndex; i < lastIndex; i++)
            {
                _hintTilesPositions[pointIndex++] = new Vector3(correctPathTiles[i].Obj.transform.position.x, 0, correctPathTiles[i].Obj.transform.position.z);
            }

            _hintTilesPositionsAfterTeleport = new Vector3[correctPathTiles.Count - lastIndex];
            pointIndex = 0;
            for (int i = lastIndex; i < correctPathTiles.Count; i++)
            {
                _hintTilesPositionsAfterTeleport[pointIndex++] = new Vector3(correctPathTiles[i].Obj.transform.position.x, 0, correctPathTiles[i].Obj.transform.position.z);
            }
        }

        /// <summary>
        /// Stays true after DestroyLevel, since _levelVO is never reset.
        /// </summary>
        public bool IsActive()
        {
            return _levelVO != null;
        }

        public void LiftExitTile()
        {
            if (_isSoundEnabled)
            {
                _audioSource.PlayOneShot(ExitLiftSound);
            }
            _finishTileController.LiftUp();
        }


        /// <summary>
        /// A teleport tile always counts as movable; otherwise at least one of the four neighbours
        /// must be active, and when hasColorPicker is set, color picker tiles do not count.
        /// </summary>
        public bool IsAvailableToMove(bool hasColorPicker)
        {
            if (_currentTile.Type == TileType.Teleport)
                return true;

            int x = _currentTile.X;
            int y = _currentTile.Y;

            bool left  = CheckTileAvailable(hasColorPicker, x - 1, y);
            bool right = CheckTileAvailable(hasColorPicker, x + 1, y);
            bool top   = CheckTileAvailable(hasColorPicker, x, y + 1);
            bool bottom= CheckTileAvailable(hasColorPicker, x, y - 1);

            return (left || right || top || bottom); 
        }


        private bool CheckTileAvailable(bool hasColorPicker, int x, int y)
        {
            if (x >= 0 && y >= 0 && x <= _levelVO.Width - 1 && y <= _levelVO.Height - 1 && _tiles[x, y] != null && _tiles[x, y].Controller.IsActive())
            {
                if (hasColorPicker && _tiles[x,y].IsColorPicker)
                    return false;

                return true;
            }
            return false;
        }


        /// <summary>
        /// Drops the start tile 2 units and tweens it back with an OutBack ease;
        /// StartTileLiftCompleteListener is raised when the tween finishes.
        /// </summary>
        public void LiftStartTile()
        {
            _currentTile.Obj.transform.position -= new Vector3(0, 2, 0);
            _currentTile.Controller.TweenTile(0, 1, 0, StartTileLiftCompleteHandler, Ease.OutBack);
        }

        public void StartTileLiftCompleteHandler()
        {
            if (StartTileLiftCompleteListener != null)
            {
                StartTileLiftCompleteListener();
            }
        }

        /// <summary>
        /// True when no non-exit tile is still active, i.e. every walkable tile has been used up.
        /// </summary>
        public bool IsBoardClean()
        {
            foreach (var pair in _levelTileMap)
            {
                if (pair.Value.Controller.IsActive() && pair.Value.Type != TileType.Exit)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Gives each teleport and its first bound tile a shared color id starting at 1. Only the
        /// processed tile leaves the work list, so its partner is processed later and recolors the
        /// pair with the next id. Example: list [T1, T2] bound to each other: T1 sets both to 1,
        /// then T2 sets both to 2.
        /// </summary>
        private void SetTeleportTileColors()
        {

            int colorId = 1;
            List<TileVO> tiles = new List<TileVO>();
            foreach (TileVO tileVO in _teleportTiles)
            {
                tiles.Add(tileVO);
            }

            while (tiles.Count > 0)
            {
                TileVO tile = tiles[0];
                if (tile != null)
                {
                    tile.Controller.SetTeleportColor(colorId);
                    TileVO bindedTile = _levelTileMap[tile.BindIDs[0]];
                    bindedTile.Controller.SetTeleportColor(colorId);
                    tiles.Remove(tile);
                    colorId++;
                }
            }

        }
        /// <summary>
        /// Walks the solution chain from the current tile and splits it into one hint list per
        /// SolutionId. The first id is the current tile's own id, so index n of _correctPathIds is
        /// the tile expected after n steps. A tile with no next entries ends the walk and is added
        /// to neither list; the hint list in progress is stored then, so the last segment is kept
        /// whether or not the step onto that tile changes SolutionId.
        /// </summary>
        public void SetCorrectPathIds()
        {
            int currentPath = 1;
            TileVO tileVO = _currentTile;
            NextSolutionTileVO nextTileVO = _currentTile.NextSolutionTileVOList[0];
            _correctPathIds.Clear();
            _correctPathIds.Add(_currentTile.Id);
            _hintPathList = new List<List<TileVO>>();
            List<TileVO> hintList = new List<TileVO>();
            while (true)
            {
                // A change of SolutionId closes the current hint list and retries the same entry
                // with the next path number; a jump from 1 to 3 stores the list for 1 and an empty
                // list for 2.
                if (nextTileVO.SolutionId != currentPath)
                {
                    currentPath++;
                    _hintPathList.Add(hintList);
                    hintList = new List<TileVO>();
                    continue;
                }
                tileVO = _levelTileMap[nextTileVO.SolutionTileId];
                if (tileVO.NextSolutionTileVOList.Count == 0)
                {
                    _hintPathList.Add(hintList);
                    break;
                }
                _correctPathIds.Add(tileVO.Id);
                hintList.Add(tileVO);
                if (tileVO.NextSolutionTileVOList.Count == 1)
                {
                    nextTileVO = tileVO.NextSolutionTileVOList[0];
                }
                else
                {
                    // A tile with two next entries picks one by its IsFirstHint flag and flips the
                    // flag, so a tile visited twice follows both branches in turn; the flag stays
                    // on the TileVO after this walk.
                    if (tileVO.IsFirstHint)
                    {
                        nextTileVO = tileVO.NextSolutionTileVOList[0];
                        tileVO.IsFirstHint = false;
                    }
                    else
                    {
                        nextTileVO = tileVO.NextSolutionTileVOList[1];
                        tileVO.IsFirstHint = true;
                    }
                }

            }
        }

        /// <summary>
        /// Returns the tile before the current one, or null when only the start tile is in the
        /// history.
        /// </summary>
        public TileVO GetPreviousTile()
        {
            if (_tilesStepList.Count > 1)
                return _tilesStepList[_tilesStepList.Count - 2];

            return null;
        }

        /// <summary>
        /// Returns the tile two steps back, or null with fewer than three history entries.
        /// </summary>
        public TileVO GetPrePreviousTile(){
            if (_tilesStepList.Count > 2)
                return _tilesStepList[_tilesStepList.Count - 3];

            return null;
        }

        /// <summary>
        /// Undo needs a tile to go back to, and is refused once the current tile is the exit.
        /// </summary>
        public bool UndoIsAvailable(){
            if (_tilesStepList.Count < 2 || GetCurrentTile().Type == TileType.Exit)
                return false;
            
            return true;
        }

        /// <summary>
        /// X is compared before Y, so a diagonal pair gives a horizontal direction: (1,1) to (2,3)
        /// is Right. Equal coordinates give None.
        /// </summary>
        public SwipeDirection GetDirectionByTiles(TileVO tileStart, TileVO tileEnd)
        {
            if (tileStart.X > tileEnd.X)
                return SwipeDirection.Left;

            if (tileStart.X < tileEnd.X)
                return SwipeDirection.Right;

            if (tileStart.Y > tileEnd.Y)
                return SwipeDirection.Down;

            if (tileStart.Y < tileEnd.Y)
                return SwipeDirection.Up;

            return SwipeDirection.None;
        }



    }
}
