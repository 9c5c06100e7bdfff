using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Game.Map
{
	/// <summary>
	/// The Christmas pack's map: its levels follow the Christmas progress, and its seasonal tile
	/// leads back to the main map.
	/// </summary>
	public class ChristmasMapController : MapController
	{
		protected override void BuildMap()
		{
			foreach (var tile in _levelVO.Tiles)
			{
				CreateTile(tile);
			}

			var tileVO = _startTile;
			var i = 0;
			// Numbers the tiles along the solution chain, as the main map does.
			while (tileVO.NextSolutionTileVOList.Count != 0)
			{
				var mapTile = tileVO.Obj.GetComponent<MapTileController>();
				mapTile.LevelNumber = i;
				mapTile.SetColor(0);
				if (i > _userData.LastChristmasLevel)
				{
					mapTile.SetTileDeactivated();
					mapTile.SetColor(5);
				}
				else if (i == _userData.SelectedChristmasLevel)
				{
					Player.transform.position = tileVO.Obj.transform.position;
					Player.transform.SetParent(LevelContainer.transform);
				}

				_tiles[i] = tileVO;
				i++;

				tileVO = _levelTileMap[tileVO.NextSolutionTileVOList[0].SolutionTileId];
			}

			// A free user parked on the first paid Christmas level sees it locked and gets the
			// purchase offer; PremiumPurchasedListener unlocks it.
			if (!_userData.IsPremium && _userData.LastChristmasLevel == UserData.LAST_FREE_CHRISTMAS_LEVEL_NUMBER + 1 && !_userData.IsDeprecated)
			{
				_tiles[UserData.LAST_FREE_CHRISTMAS_LEVEL_NUMBER + 1].Obj.GetComponent<MapTileController>().SetTileDeactivated();
				_tiles[UserData.LAST_FREE_CHRISTMAS_LEVEL_NUMBER + 1].Obj.GetComponent<MapTileController>().SetColor(5);

				_popupManager.ShowPremiumPopup();
				_popupManager.BuyPremiumListener += BuyPremium;
			}
		}

		protected override void SwitchMap()
		{
			_userData.IsChristmasMap = false;
			SceneManager.LoadScene("MapScene");
		}
	}
}
