/*
 * Game status values: won, still in play, or lost.
 */
namespace Assets.Scripts.Game
{
public enum GameState
{
	Win, Playing, Lost
}
}
