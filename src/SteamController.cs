/*
 * Marks its GameObject in Awake so that it survives every later scene load.
 */
using Steamworks;
using UnityEngine;

public class SteamController : MonoBehaviour
{
	private CallResult<NumberOfCurrentPlayers_t> m_NumberOfCurrentPlayers;

	private void Awake()
	{
		Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Start()
	{
	}
}
