/*
 * Groups the Material references that one board look needs into a serializable record, one record
 * per look. Scenes fills every public field by reflection with a new Material named after the
 * field, so each field here is filled without any code of its own.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game.VO
{
	/// <summary>
	/// The shared tile materials of one board look, handed to TileController.SetMaterials.
	/// </summary>
	[Serializable]
	public class TileMaterialVO
	{
		public Material BlendedMaterial;
		public Material BlendedReverseMaterial;
		public Material BlendHoleMaterial;
		public Material BlendMultiMaterial;
		public Material BlendSpecialMaterial;
		public Material NormalMaterial;
		public Material FinishMaterial;
		public Material FinishBlockMaterial;
		public Material MultiMaterial;
		public Material TeleportMaterial1;
		public Material TeleportMaterial2;
		public Material TeleportMaterial3;
		public Material TeleportMaterial4;
		public Material SlideMaterlial;
		public Material BridgeMaterial;
		public Material RedMaterial;
		public Material GreenMaterial;
		public Material BlueMaterial;
		public Material YellowMaterial;
		public Material ColumnMaterial;
		public Material DeactivatedMaterial;
	}
}
