/*
 * Player states: idle or walking with or without an item, picking, or throwing.
 */
namespace Assets.Scripts.Game
{
public enum PlayerState
{
	IdleNoItem, IdleWithItem, WalkNoItem, WalkWithItem, PickItem, ThrowItem
}
}
