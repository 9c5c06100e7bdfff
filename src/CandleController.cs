/*
 * Plays the Idle state on this object's Animator once, at startup.
 */
using UnityEngine;

public class CandleController : MonoBehaviour
{
	private void Start()
	{
		base.GetComponent<Animator>().Play("Idle");
	}
}
