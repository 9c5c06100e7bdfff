/*
 * Command that moves the player through the stored GameController in the swipe direction captured
 * when it was built.
 */
using UnityEngine;
using Assets.Scripts.Game;

public class PlayerMoveCommand : Command {

	public SwipeDirection _direction;
	public GameController _gameController;

	public PlayerMoveCommand(GameController gameController, SwipeDirection direction)
	{
		_gameController = gameController;
		_direction = direction;
	}
	public override void Execute ()
	{
		_gameController.MovePlayer (_direction);
	}
	
}
