/*
 * Operations a tile controller exposes: activation with a callback, deactivation and reset, button
 * press and reset, teleport color, tweened vertical movement with callback and easing, and access
 * to its color picker and color ball.
 */
using System;
using Assets.Scripts.Game.VO;
using DG.Tweening;
using UnityEngine;

public interface ITileController
{
	bool IsActive();

	void SetTeleportColor(int teleportColor);

	void Execute();

	void TweenTile(float tweenY, float tweenDuration, float delay, Action onCompleteAction, Ease easeType);

	void Deactivate();

	void Activate(Action callback);

	void ResetTile();

	void PressButton();

	GameObject GetColorPicker();

	ColorBallVO GetColorBall();

	void SetAsNormalTile();

	void ResetButton();
}
