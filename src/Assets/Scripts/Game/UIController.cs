/*
 * A Unity component whose Start and UpdateUI methods have empty bodies, so attaching it adds no
 * behaviour.
 */
using System;
using Assets.Scripts.Game;
using Assets.Scripts.Game.VO;
using UnityEngine;
using DG.Tweening;
using Button = UnityEngine.UI.Button;
using Text = UnityEngine.UI.Text;
using Image = UnityEngine.UI.Image;
using Toggle = UnityEngine.UI.Toggle;
using Object = System.Object;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Game
{
	public class UIController : MonoBehaviour
	{
		private void UpdateUI()
		{
		}

		private void Start()
		{
		}
	}
}
