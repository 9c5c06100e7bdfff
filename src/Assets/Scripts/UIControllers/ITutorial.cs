/*
 * Contract for a tutorial hint: activate it for a swipe direction, stop it, or destroy it.
 */
namespace Assets.Scripts.UIControllers
{
public interface ITutorial
{
	void Stop();

	void Activate(SwipeDirection direction);

	void Destroy();
}
}
