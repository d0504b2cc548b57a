using System;
using System.IO;
using TalteLin.Halfling.Audio;
using Xunit;

namespace TalteLin.Tests.Halfling
{
    [Collection("Core display")]
    public class CoreAudioTests : IDisposable
    {
        private readonly Win32DSSquawker squawker;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "CoreAudio" + Guid.NewGuid().ToString("N"));
        private string played = "";

        public CoreAudioTests(CoreDisplayFixture fx)
        {
            squawker = new Win32DSSquawker(fx.Window);
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>A silent 8 kHz 8-bit mono PCM wave of the given length, named name.</summary>
        private Sound track(string name, int ms)
        {
            string fn = Path.Combine(dir, name + ".wav");
            int n = 8 * ms;
            using (BinaryWriter w = new BinaryWriter(File.Create(fn)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + n); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000);
                w.Write((short)1); w.Write((short)8); w.Write("data".ToCharArray()); w.Write(n);
                w.Write(new byte[n]);
            }
            Sound s = squawker.CreateSound(fn);
            s.Playing += delegate(Sound x) { played += name; };
            return s;
        }

        private void runFrames(PlayList pl, Sound until)
        {
            for (int i = 0; i < 100 && pl.CurrentTrack != until; i++)
            {
                System.Threading.Thread.Sleep(10);
                squawker.BeginFrame();
            }
        }

        // Job 19: the play list plays its tracks in order, going on to the next when one ends
        // and back to the first after the last; pause resumes the same track, stop starts over;
        // a new speed or volume leaves a paused or stopped list as it was; a shuffled list of one
        // track plays that track.
        [Fact]
        public void PlayListGoesOnToTheNextTrack()
        {
            PlayList pl = new PlayList(squawker);
            Sound a = track("a", 40), b = track("b", 40);
            pl.AddTrack(a);
            pl.AddTrack(b);
            pl.Play();
            runFrames(pl, b);
            runFrames(pl, a);
            Assert.Equal("aba", played);
            pl.Pause();
            pl.Speed = 2.0;
            Assert.Same(a, pl.CurrentTrack);
            pl.Stop();
            pl.Volume = 0.5;
            Assert.Null(pl.CurrentTrack);
            pl.Play();
            Assert.Equal("abaa", played);
            Assert.Same(a, pl.CurrentTrack);
            pl.Stop();
            PlayList one = new PlayList(squawker);
            one.AddTrack(b);
            one.Shuffle = true;
            one.Play();
            Assert.Same(b, one.CurrentTrack);
            one.Stop();
        }

        // Removing the playing track starts the next one once, and it stays the current track;
        // removing the paused track starts nothing, and the next play starts the list afresh.
        [Fact]
        public void RemovingThePlayingTrackStartsTheNextOnly()
        {
            PlayList pl = new PlayList(squawker);
            Sound a = track("a", 1000), b = track("b", 1000), c = track("c", 1000);
            pl.AddTrack(a);
            pl.AddTrack(b);
            pl.AddTrack(c);
            pl.Play();
            pl.RemoveTrack(a);
            Assert.Same(b, pl.CurrentTrack);
            Assert.Equal("ab", played);
            Assert.Equal(new Sound[] { b, c }, pl.Tracks);
            squawker.BeginFrame();
            Assert.Contains("Playing Sounds: 1", squawker.DebugText);
            pl.Pause();
            pl.RemoveTrack(b);
            Assert.Null(pl.CurrentTrack);
            pl.Play();
            Assert.Equal("abc", played);
            Assert.Same(c, pl.CurrentTrack);
            pl.Stop();
        }
    }
}
