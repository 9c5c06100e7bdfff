/*
 * Stores the last unlocked level for the regular and Christmas level sets.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game.VO
{
	public class GameDataVO
	{
		public Int32 LastUnlockedLevel;
		public Int32 LastUnlockedChristmasLevel;
	}
}
