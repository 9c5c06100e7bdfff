/*
 * Pairs a solution tile id with the id of its solution.
 */
using System;
using UnityEngine;

public class NextSolutionTileVO
{
	public Int32 SolutionTileId;
	public Int32 SolutionId;
}
