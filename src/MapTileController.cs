/*
 * A map level tile that shows its one-based number, reports clicks through ClickListener, and
 * swaps materials and text color by band and lock state.
 */
using System;
using Assets.Scripts.Game;
using UnityEngine;

public class MapTileController : TileController
{
	/// <summary>
	/// Zero-based. BuildMap assigns it before this tile's Start shows LevelNumber + 1.
	/// </summary>
	public int LevelNumber;

	public Action<int> ClickListener;

	public Material MainMaterial;
	public Material AlternativeMaterial;

	public Material MainColumnMaterial;
	public Material AlternativeColumnMaterial;

	public Material MainDeactivatedMaterial;
	public Material AlternativeDeactivatedMaterial;

	/// <summary>
	/// Indexed by SetColor. BuildMap passes 0 to 4 for bands and 5 for locked tiles.
	/// </summary>
	public Color[] Colors = new Color[6];

	private bool _isAlternativeMaterial;

	private void Start()
	{
		if (gameObject.GetComponentInChildren<TextMesh>() != null)
		{
			gameObject.GetComponentInChildren<TextMesh>().text = (LevelNumber + 1).ToString();
		}
	}

	public void SetColor(int index)
	{
		gameObject.GetComponentInChildren<TextMesh>().color = Colors[index];
	}

	private void OnMouseUp()
	{
		// Casts the ray and get the first game object hit
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		// The mouse ray must hit some collider within 100 units before the click is reported.
		if (!Physics.Raycast(ray, out hit, 100)) return;

		if (ClickListener != null)
		{
			ClickListener(LevelNumber);
		}
	}

	/// <summary>
	/// Stores the choice so SetTileDeactivated picks the matching locked material, so call this
	/// first.
	/// </summary>
	public void SetMaterial(bool isAlternative)
	{
		_isAlternativeMaterial = isAlternative;
		if (isAlternative)
		{
			gameObject.GetComponent<Renderer>().material = AlternativeMaterial;
			Column.GetComponent<Renderer>().material = AlternativeColumnMaterial;
		}
		else
		{
			gameObject.GetComponent<Renderer>().material = MainMaterial;
			Column.GetComponent<Renderer>().material = MainColumnMaterial;
		}
	}

	/// <summary>
	/// Each call lowers the tile another 0.5 units.
	/// </summary>
	public void SetTileDeactivated()
	{
		_isActive = false;

		if (!_isAlternativeMaterial)
		{
			_tileRenderer.material = MainDeactivatedMaterial;
			gameObject.transform.position -= new Vector3(0, 0.5f, 0);
		}
		else
		{
			_tileRenderer.material = AlternativeDeactivatedMaterial;
			gameObject.transform.position -= new Vector3(0, 0.5f, 0);
		}
	}
}
