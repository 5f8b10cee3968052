// Stand-in for UnityEngine.Video's VideoPlayer (no Unity on .NET): it holds its settings and plays
// nothing; Prepare completes (prepareCompleted a frame later) only when url names a file that exists,
// else never (as for a video that cannot be loaded).
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;

        public event EventHandler loopPointReached;

        public RenderTexture targetTexture { get; set; }

        public string url { get; set; } = "";

        public bool isLooping { get; set; }

        public void Prepare()
        {
            if (System.IO.File.Exists(url)) EngineLoop.Later(() => prepareCompleted?.Invoke(this));
        }

        public void Play() { }

        public void Stop() { }
    }
}
