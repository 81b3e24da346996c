// Stand-in for the sound device: the build compiles this file in place of NAudio.WinMM's
// WaveOutEvent wherever winmm.dll and a sound device don't exist (see README). It plays nothing:
// once Play is called it reads the wave provider on its own thread at the real-time rate of its
// WaveFormat and discards the samples; Pause holds the reading and Stop ends it.

using System;
using System.Diagnostics;
using System.Threading;

namespace NAudio.Wave
{
    public sealed class WaveOutEvent : IDisposable
    {
        private readonly object gate = new object();
        private IWaveProvider source;
        private Thread thread;
        private bool playing;

        public void Init(IWaveProvider waveProvider)
        {
            source = waveProvider;
        }

        public void Play()
        {
            lock (gate)
            {
                playing = true;
                if (thread == null)
                {
                    thread = new Thread(Run) { IsBackground = true, Name = "WaveOutEvent stand-in" };
                    thread.Start();
                }
                Monitor.PulseAll(gate);
            }
        }

        public void Pause()
        {
            lock (gate)
                playing = false;
        }

        public void Stop()
        {
            Thread running;
            lock (gate)
            {
                playing = false;
                running = thread;
                thread = null;
                Monitor.PulseAll(gate);
            }
            running?.Join();
        }

        public void Dispose()
        {
            Stop();
        }

        private void Run()
        {
            WaveFormat format = source.WaveFormat;
            // Blocks of 50 ms; the clock runs only while playing, and the thread sleeps until it
            // has caught up with the audio read so far.
            byte[] block = new byte[format.BlockAlign * Math.Max(1, format.SampleRate / 20)];
            Stopwatch clock = new Stopwatch();
            long readTicks = 0;
            while (true)
            {
                lock (gate)
                {
                    while (!playing && thread == Thread.CurrentThread)
                    {
                        clock.Stop();
                        Monitor.Wait(gate);
                    }
                    if (thread != Thread.CurrentThread)
                        return;
                }
                clock.Start();
                source.Read(block, 0, block.Length);
                readTicks += block.Length * TimeSpan.TicksPerSecond / format.AverageBytesPerSecond;
                long ahead = (readTicks - clock.Elapsed.Ticks) / TimeSpan.TicksPerMillisecond;
                if (ahead > 0)
                    Thread.Sleep((int)ahead);
            }
        }
    }
}
