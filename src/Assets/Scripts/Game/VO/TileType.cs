using System;

namespace Assets.Scripts.Game.VO
{
	/// <summary>
	/// Tile type values of the level data, the same as TileController's TYPE_* constants.
	/// </summary>
	public static class TileType
	{
		public const Int32 Normal = 0;
		public const Int32 Start = 1;
		public const Int32 Exit = 2;
		public const Int32 Extra = 3;
		public const Int32 Slide = 4;
		public const Int32 Teleport = 5;
		public const Int32 Bridge = 6;
		public const Int32 Hint = 20;
	}
}
