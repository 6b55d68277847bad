// Stand-in for UnityEngine.Application: Quit asks the frame loop to stop.
namespace UnityEngine
{
    public static class Application
    {
        // Watched by Player.Run().
        public static bool QuitRequested { get; set; }

        public static void Quit()
        {
            QuitRequested = true;
        }
    }
}
