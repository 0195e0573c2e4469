// Stand-in for Unity's Time: advanced by a fixed step each frame by EngineLoop (UnityEngine)
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled, s_LevelLoad;
        private static float s_DeltaTime = EngineLoop.FrameTime;
        private static float s_TimeScale = 1f;

        public static float time => (float)s_Time;

        public static float deltaTime => EngineLoop.s_InFixed ? fixedDeltaTime : s_DeltaTime;

        public static float realtimeSinceStartup => (float)s_Unscaled;

        public static float fixedDeltaTime { get; set; } = EngineLoop.FrameTime;

        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoad);

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            frameCount++;
            s_DeltaTime = EngineLoop.FrameTime * s_TimeScale;
            s_Time += s_DeltaTime;
            // Real time since startup grows by the fixed frame step, not by wall-clock time as in
            // Unity.
            s_Unscaled += EngineLoop.FrameTime;
        }

        internal static void LevelLoaded()
        {
            s_LevelLoad = s_Time;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_LevelLoad = 0;
            s_TimeScale = 1f;
            s_DeltaTime = EngineLoop.FrameTime;
            fixedDeltaTime = EngineLoop.FrameTime;
            frameCount = 0;
        }
    }
}
