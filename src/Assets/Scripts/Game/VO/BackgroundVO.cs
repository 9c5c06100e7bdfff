/*
 * Serializable background sprite with three light colors, each white by default.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game.VO
{
	[Serializable]
	public class BackgroundVO
	{
		public Sprite Background;
		public Color RenderLightColor = Color.white;
		public Color FogLightColor = Color.white;
		public Color DirectionalLightColor = Color.white;
	}
}
