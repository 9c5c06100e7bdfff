/*
 * Lowers the map exit tile's blocks according to puzzle progress, using counters and blocks
 * inherited from ExitTileController.
 */
using UnityEngine;

public class MapExitTileController : ExitTileController
{
	/// <summary>
	/// Progress up to half lowers FirstBlock; beyond half, FirstBlock is hidden and SecondBlock is
	/// lowered. Progress rounds to tenths, and a value of exactly 1 hides the block. Example: 45
	/// done with a _firstCounter of 50 gives 0.9 steps.
	/// </summary>
	public void RemoveMapExitTile()
	{
		if ((float)_currentPuzzle / _totalPuzzles <= 0.5f)
		{
			_currentBlock = 1;
		}
		else
		{
			_currentBlock = 2;
		}

		var firstBlockProgress = Mathf.Round(_currentPuzzle * 10f / _firstCounter) / 10f;
		var secondBlockProgress = Mathf.Round((_currentPuzzle - _firstCounter) * 10f / _secondCounter) / 10f;

		switch (_currentBlock)
		{
			case 1:
				FirstBlock.transform.localPosition -= new Vector3(0, BlockStepY * firstBlockProgress, 0);
				if (firstBlockProgress == 1)
				{
					FirstBlock.SetActive(false);
				}
				break;

			case 2:
				FirstBlock.SetActive(false);
				SecondBlock.transform.localPosition -= new Vector3(0, BlockStepY * secondBlockProgress, 0);
				if (secondBlockProgress == 1)
				{
					SecondBlock.SetActive(false);
				}
				break;

			case 3:
				break;
		}
	}
}
