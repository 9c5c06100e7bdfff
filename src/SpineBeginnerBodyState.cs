/*
 * Character body states: idle, running, jumping, numbered 0 to 2.
 */
using UnityEngine;

public enum SpineBeginnerBodyState
{
	Idle = 0,
	Running = 1,
	Jumping = 2
}
