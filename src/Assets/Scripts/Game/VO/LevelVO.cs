/*
 * Describes a level by its move count, grid width and height, and tiles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Game.VO
{
	public class LevelVO
	{
		public Int32 Moves;
		public Int32 Width;
		public Int32 Height;
		public List<TileVO> Tiles;
	}
}
