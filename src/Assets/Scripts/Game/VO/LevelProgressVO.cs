/*
 * Records whether the level with this Id has been solved.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game.VO
{
	public class LevelProgressVO
	{
		public Int32 Id;
		public Boolean IsSolved;
	}
}
