/*
 * Plays sound files through DirectSound for a Win32 window. The squawker owns the DirectSound
 * device, which is bound to the window's control. It creates sounds that each load their file into
 * secondary buffers on that device. Sounds are played through the squawker, which keeps a list of
 * the ones it started. BeginFrame polls each listed sound and drops the ones no longer playing, so
 * it must run once per frame to keep that list and the Paused and Stopped events current. A sound
 * adds a new buffer whenever all of its buffers are busy, so one sound can overlap itself.
 */
using System;
using System.Collections;
using DSound = Microsoft.DirectX.DirectSound;     // Just do this to make it clear where the heck
                                                  // these classes are from.
using HSound = TalteLin.Halfling.Audio.Sound;
using HSquawker = TalteLin.Halfling.Audio.Squawker;
using Win32BaseWindow = TalteLin.Halfling.Windows.Win32BaseWindow;
using SWMessageBox = System.Windows.Forms.MessageBox;

namespace TalteLin.Halfling.Audio {
    /// <summary>
    /// Each buffer holds its own copy of the file. normalFrequency is the first buffer's sample
    /// rate and is the base that speed scales.
    /// </summary>
    public class Win32DSSound : HSound {
        private Win32DSSquawker squawker;
        private int normalFrequency;
        private ArrayList bufs = new ArrayList();

        public Win32DSSound(Win32DSSquawker squawker, string filename) : base(filename) {
            this.squawker = squawker;
            DSound.SecondaryBuffer p = new DSound.SecondaryBuffer(filename,squawker.Device);
            normalFrequency = p.Frequency;
            bufs.Add(p);
        }

        /// <summary>
        /// attenuation is in hundredths of a decibel and is clamped to DirectSound's range, from
        /// -10000 (silent) to 0 (full volume).
        /// </summary>
        public void Play(bool loop, int attenuation, double speed) {
            if (attenuation < -10000) attenuation = -10000;
            if (attenuation > 0) attenuation = 0;

            DSound.SecondaryBuffer p = getUnplayingBuffer();

            p.Volume = attenuation;
            // The speed is set before playing, so the start does not play at the buffer's last
            // frequency.
            p.Frequency = (int)(normalFrequency * speed);
            // A buffer plays from its current position. Stop rewinds that position to 0 and Pause
            // leaves it, so a paused buffer that is picked again resumes where it was. A speed of
            // 2.0 on a 22050 Hz file sets 44100 Hz.
            p.Play(0, (loop)?DSound.BufferPlayFlags.Looping:DSound.BufferPlayFlags.Default);
            invokePlaying();
        }
        public void Stop() {
            bool wasPlaying = false;
            foreach (DSound.SecondaryBuffer p in bufs) {
                if (p.Status.Playing) wasPlaying = true;
                p.Stop();
                p.SetCurrentPosition(0);
            }
            if (wasPlaying) invokeStopped();
        }
        public void Pause() {
            bool wasPlaying = false;
            foreach (DSound.SecondaryBuffer p in bufs) {
                if (p.Status.Playing) wasPlaying = true;
                p.Stop();
            }
            if (wasPlaying) invokePaused();
        }
        /// <summary>
        /// Returns true as soon as any buffer is playing. Otherwise a buffer away from position 0
        /// means a Pause, which raises Paused; if none is, Stopped is raised. The final isPlaying
        /// call then finds nothing playing.
        /// </summary>
        public bool CheckPlaying() {
            bool paused=false;
            foreach (DSound.SecondaryBuffer p in bufs) {
                if (p.Status.Playing) return true;
                if (p.PlayPosition != 0) paused=true;
            }
            if (paused) invokePaused();
            else invokeStopped();
            return isPlaying();
        }

        private bool isPlaying() {
            foreach (DSound.SecondaryBuffer p in bufs) {
                if (p.Status.Playing) return true;
            }
            return false;
        }
        /// <summary>
        /// A second Play while the first buffer is still sounding lands here and loads a fresh
        /// buffer from Filename. That buffer stays in bufs to be reused later.
        /// </summary>
        private DSound.SecondaryBuffer getUnplayingBuffer() {
            foreach (DSound.SecondaryBuffer p in bufs) {
                if (!p.Status.Playing) return p;
            }
            DSound.SecondaryBuffer np = new DSound.SecondaryBuffer(Filename,squawker.Device);
            bufs.Add(np);
            return np;
        }
    }

    public class Win32DSSquawker : HSquawker {
        private Win32BaseWindow win;
        private DSound.Device dev;
        private ArrayList playingSounds = new ArrayList();

        public Win32DSSquawker(Win32BaseWindow win) : base() {
            this.win = win;
            setupDevice();
        }

        /// <summary>
        /// Iterates over a copy, because removing from playingSounds while enumerating it would
        /// throw.
        /// </summary>
        public override void BeginFrame() {
            ArrayList newPlayList = new ArrayList(playingSounds);
            foreach (Win32DSSound s in newPlayList) {
                if (!s.CheckPlaying()) playingSounds.Remove(s);
            }
        }

        public override void EndFrame() {}

        public override HSound CreateSound(string filename) {
            return new Win32DSSound(this, filename);
        }

        public override void PlaySound(HSound sound, bool loop, double volume, double speed) {
            if (sound==null) return;
            // A sound that was not made by this squawker's CreateSound fails this cast.
            Win32DSSound realSound = (Win32DSSound)sound;
            // Volume is a linear factor, turned here into hundredths of a decibel. For example,
            // 0.5 gives 2000 × log10(0.5) ≈ -602, about -6 dB, and 0.01 gives -4000. Values above
            // 1 give a positive result, which Play clamps to 0.
            int attenuation = (int)(2000.0 * Math.Log10(volume));
            realSound.Play(loop,attenuation,speed);
            if (!playingSounds.Contains(realSound)) playingSounds.Add(realSound);
        }
        /// <summary>
        /// Removing the sound from the list stops BeginFrame from polling it, so the frame loop
        /// raises no further events for it.
        /// </summary>
        public override void StopSound(HSound sound) {
            Win32DSSound realSound = (Win32DSSound)sound;
            realSound.Stop();
            if (playingSounds.Contains(realSound)) playingSounds.Remove(realSound);
        }
        public override void PauseSound(HSound sound) {
            Win32DSSound realSound = (Win32DSSound)sound;
            realSound.Pause();
            if (playingSounds.Contains(realSound)) playingSounds.Remove(realSound);
        }

        public override string DebugText {
            get {
                string ret = "";
                ret += this.GetType().Name + "\n";
                ret += "  Playing Sounds: " + playingSounds.Count + "\n";
                return ret;
            }
        }

        public DSound.Device Device {
            get { return dev; }
        }

        private void setupDevice() {
            dev = new DSound.Device();
            // The Normal cooperative level ties the device to the window's control, which
            // DirectSound uses to tell when the application has the focus.
            dev.SetCooperativeLevel(win.Control,DSound.CooperativeLevel.Normal);
        }
    }
}
