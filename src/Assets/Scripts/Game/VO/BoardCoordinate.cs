using System;

namespace Assets.Scripts.Game.VO
{
	/// <summary>
	/// A tile's column and row on the board.
	/// </summary>
	public class BoardCoordinate
	{
		public Int32 X;
		public Int32 Y;
	}
}
