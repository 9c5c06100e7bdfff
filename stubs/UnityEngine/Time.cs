// Stand-in for the Unity engine (plain: state, frames, messages; nothing drawn).
// Time: a fixed 1/60 s frame of game time, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameLength = 1f / 60;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }

        public static float timeScale { get; set; } = 1;
    }
}
