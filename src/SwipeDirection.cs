/*
 * Swipe directions, with None first so it is the default value.
 */
using UnityEngine;

public enum SwipeDirection
{
	None, Up, Down, Left, Right
}
