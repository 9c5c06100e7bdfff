// Stand-in for the Unity engine (plain: state, frames, messages; nothing drawn).
// Scenes load at the end of the frame through the builder the host registered under their name.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Host.LoadScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Host.LoadScene(sceneName);
            return Host.pendingLoad;
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal string sceneName;
    }
}
