/*
 * Drives an exit tile with two stacked blocks that sink step by step as puzzles are solved, after
 * which the whole tile can be lifted away. SetTotalPuzzles splits the puzzle count between the two
 * blocks. Each RemoveBlock call tweens the current block down and advances the puzzle index, and
 * the tween's completion callback hides a block once its share is used up. IsActive turns true
 * once the index passes the total, and RestoreTile puts blocks and counters back to their start.
 */
using Assets.Scripts.Game.VO;
using DG.Tweening;
using System;
using UnityEngine;

public class ExitTileController : MonoBehaviour, ITileController
{
	protected int _totalPuzzles;
	protected int _currentPuzzle;
	protected int _firstCounter;
	protected int _secondCounter;
	public GameObject FirstBlock;
	public GameObject SecondBlock;
	public GameObject Column;

	public delegate void LiftUpEvent();
	public event LiftUpEvent LiftUpListener;
	protected static float BlockStepY = 0.15f;

	protected int _currentBlock = 1;

	void Start()
	{
		_currentPuzzle = 1;
	}

	public void SetTotalPuzzles(int totalPuzzles)
	{
		_totalPuzzles = totalPuzzles;
		SetCounters();
	}

	public void RemoveBlock()
	{

		// The division is done in float so the fraction is kept. With 5 puzzles, puzzles 1 and 2
		// (0.2 and 0.4) use block one, and puzzles 3 to 5 use block two.
		if ((float)_currentPuzzle / _totalPuzzles <= 0.5f)
		{
			_currentBlock = 1;
		}
		else
		{
			_currentBlock = 2;
		}
	    
	    switch (_currentBlock)
	    {
	        case 1:
	            // Each step sinks block one by BlockStepY / _firstCounter, so after _firstCounter
	            // steps it has dropped one full BlockStepY.
	            FirstBlock.transform.DOLocalMoveY(FirstBlock.transform.localPosition.y - BlockStepY/_firstCounter, 0.5f).OnComplete(FirstBlockRemove);
				break;
			case 2:
				if (FirstBlock.activeSelf)
					FirstBlock.transform.DOLocalMoveY(FirstBlock.transform.localPosition.y - BlockStepY * 2, 0.5f).OnComplete(FirstBlockRemove);
				SecondBlock.transform.DOLocalMoveY(SecondBlock.transform.localPosition.y - BlockStepY / _secondCounter, 0.5f).OnComplete(SecondBlockRemove);
				break;
			case 3:
				break;

	    }
		// The index advances before the tween completes, so the remove callbacks compare against
		// _currentPuzzle - 1.
		_currentPuzzle++;
	}

	public void RestoreTile()
	{
		SetCounters();
		_currentBlock = 1;
		_currentPuzzle = 1;
		FirstBlock.SetActive(true);
		SecondBlock.SetActive(true);
		// Tweens the blocks back to fixed local heights of 2 × BlockStepY and BlockStepY.
		FirstBlock.transform.DOLocalMoveY(2 * BlockStepY, 0.5f);
		SecondBlock.transform.DOLocalMoveY(BlockStepY, 0.5f);
	}

	public void LiftUp()
	{
		// The InBack ease dips the tile slightly before it rises to local y 5 over 2.5 seconds,
		// and the listener fires only when the tween ends.
		base.transform.DOLocalMoveY(5f, 2.5f).OnComplete(LiftUpCompleteListener).SetEase(Ease.InBack);
	}

	public void LiftUpCompleteListener()
	{
		if (LiftUpListener != null)
		{
			LiftUpListener();
		}
	}

	public void FirstBlockRemove()
	{
		// Hides block one once its last share is done. With a total of 5, _firstCounter is 2;
		// after puzzle 2 the index is 3, and 2 == 3 - 1.
		if (_firstCounter == (_currentPuzzle - 1))
		{
			FirstBlock.SetActive(false);
		}
	}

	public void SecondBlockRemove()
	{
		// With a total of 5, _secondCounter is 3; after puzzle 5 the index is 6, and 3 == 6 - 2 -
		// 1.
		if ((_secondCounter) == (_currentPuzzle - _firstCounter - 1))
		{
			SecondBlock.SetActive(false);
		}
	}

	public void SetCounters()
	{
		// Integer division gives block one the smaller half when the total is odd, so 5 splits
		// into 2 and 3.
		_firstCounter = _totalPuzzles / 2;
		_secondCounter = _totalPuzzles - _firstCounter;
	}

	public void SetTexture(Material material, Material blockMaterial)
	{
		this.GetComponent<Renderer>().material = material;
		this.FirstBlock.GetComponent<Renderer>().material = blockMaterial;
		this.SecondBlock.GetComponent<Renderer>().material = blockMaterial;
	}

	public void SetCurrentPuzzle(int currentPuzzle)
	{
		this._currentPuzzle = currentPuzzle;
	}

    public void ResetButton()
    {

    }

    public GameObject GetColorPicker()
    {
        return null;
    }

    public ColorBallVO GetColorBall()
    {
        return null;
    }

    public void SetAsNormalTile()
    {
        
    }

    public void PressButton()
    {
        
    }

	public bool IsActive()
	{
		// With a total of 5, this becomes true after the fifth RemoveBlock moves the index to 6.
		return _currentPuzzle > _totalPuzzles;
	}

	public void Execute()
    {
        
    }

    public void SetTeleportColor(int teleportColor)
    {
        
    }

	public void Deactivate()
	{
		
	}

	public void ResetTile()
	{
		
	}

	public void Activate(Action callback)
	{
		
	}

	public void TweenTile(float tweenY, float tweenDuration, float delay, Action onCompleteAction, Ease easeType)
	{
		
	}
}
