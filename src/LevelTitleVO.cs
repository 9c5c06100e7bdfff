/*
 * Serializable pairing of a level number with its title text.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelTitleVO
{
	public Int32 LevelNumber;
	public String Title;
}
