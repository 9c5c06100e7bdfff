/*
 * Serializable set of four picker prefabs; TileController selects one set per map.
 */
using System;
using UnityEngine;

[Serializable]
public class ColorPickerVO
{
	public GameObject RedColorPicker;
	public GameObject BlueColorPicker;
	public GameObject YellowColorPicker;
	public GameObject GreenPicker;
}
