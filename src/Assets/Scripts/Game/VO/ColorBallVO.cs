/*
 * Links a spawned ball object to its color code and the tile holding it.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game.VO
{
	public class ColorBallVO
	{
		public GameObject gameObject;
		public Int32 Color;
		public TileVO tile;
	}
}
