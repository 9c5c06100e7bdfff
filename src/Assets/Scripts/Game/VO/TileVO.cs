using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Game.VO
{
	/// <summary>
	/// One board tile from the level data. Type holds a TileController type value; Obj and
	/// Controller are set when the tile is built, the level data doesn't hold them.
	/// </summary>
	public class TileVO
	{
		public Int32 Id;
		public Int32 X;
		public Int32 Y;
		public Int32 Type;
		public List<Int32> BindIDs;
		public List<NextSolutionTileVO> NextSolutionTileVOList;
		public Boolean IsColorPicker;
		public Boolean IsColorBall;
		public Boolean IsColorHoleOrigin;
		public Boolean IsNormalTile;
		public Boolean IsFirstHint;
		public GameObject Obj;
		public ITileController Controller;

		/// <summary>
		/// A hole that no picker or ball has filled yet; filling it makes it a normal tile.
		/// </summary>
		public Boolean IsColorHole
		{
			get { return IsColorHoleOrigin && !IsNormalTile; }
		}
	}
}
