// Stand-in for video playback (XNA's Video and VideoPlayer), a device that MonoGame DesktopGL
// doesn't provide: its VideoPlayer throws on every platform member. A video is its length and
// frame size; playing it shows a black frame until that length has passed, then the player stops.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace StandIns.Media
{
    public class Video
    {
        public TimeSpan Duration { get; internal set; }

        public int Width { get; internal set; }

        public int Height { get; internal set; }

        internal Texture2D Frame { get; set; }
    }

    /// <summary>
    /// Reads a video: its length in seconds, then its width and height.
    /// </summary>
    public class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            var video = new Video { Duration = TimeSpan.FromSeconds(input.ReadDouble()), Width = input.ReadInt32(), Height = input.ReadInt32() };
            var device = ((IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
            video.Frame = new Texture2D(device, video.Width, video.Height);
            var black = new Color[video.Width * video.Height];
            Array.Fill(black, Color.Black);
            video.Frame.SetData(black);
            return video;
        }
    }

    public class VideoPlayer : IDisposable
    {
        private readonly Stopwatch clock = new Stopwatch();

        public Video Video { get; private set; }

        public MediaState State
        {
            get
            {
                if (Video != null && clock.Elapsed >= Video.Duration)
                    Stop();
                return Video == null ? MediaState.Stopped : MediaState.Playing;
            }
        }

        public TimeSpan PlayPosition { get { return clock.Elapsed; } }

        public void Play(Video video)
        {
            Video = video;
            clock.Restart();
        }

        public void Stop()
        {
            Video = null;
            clock.Reset();
        }

        public Texture2D GetTexture()
        {
            return Video == null ? null : Video.Frame;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
