#nullable enable

using System;
using System.IO;
using System.Net;
using System.Threading;
using NAudio.Wave;
using NLayer;

namespace StPlayer;

/// <summary>
/// Plays one station's MP3 stream: a background thread decodes the HTTP response into a buffer,
/// and Update, called by the main window's timer, moves the PlaybackState and drives the output.
/// </summary>
internal sealed class StreamPlayer {
    // Playback starts, or resumes, with this much audio buffered, and pauses below LowMilliseconds
    // while the stream goes on.
    private const int StartMilliseconds = 3000;
    private const int LowMilliseconds = 250;

    private readonly HttpWebRequest request;
    private readonly int bufferMilliseconds;
    private volatile BufferedWaveProvider? buffer;
    private volatile bool ended;
    private volatile bool stopping;
    private volatile string? error;
    private WaveOutEvent? output;

    public StreamPlayer(Uri address, int bufferMilliseconds)
    {
        request = WebRequest.CreateHttp(address);
        this.bufferMilliseconds = bufferMilliseconds;
        new Thread(Read) { IsBackground = true, Name = "SRPlayer stream" }.Start();
    }

    public PlaybackState State { get; private set; } = PlaybackState.Buffering;

    public int BufferedMilliseconds
        => (int)(buffer?.BufferedDuration.TotalMilliseconds ?? 0);

    /// <summary>
    /// Moves the state on; returns the reader's error message when it has ended playback.
    /// </summary>
    public string? Update()
    {
        if (error is not null) {
            Stop();
            return error;
        }
        BufferedWaveProvider? audio = buffer;
        if (audio is null) {
            return null;
        }
        if (output is null) {
            output = new WaveOutEvent();
            output.Init(audio);
        }

        double buffered = audio.BufferedDuration.TotalMilliseconds;
        if (State == PlaybackState.Buffering && (buffered >= StartMilliseconds || ended)) {
            output.Play();
            State = PlaybackState.Playing;
        } else if (State == PlaybackState.Playing && ended && buffered == 0) {
            Stop();
        } else if (State == PlaybackState.Playing && !ended && buffered < LowMilliseconds) {
            output.Pause();
            State = PlaybackState.Buffering;
        }
        return null;
    }

    public void Stop()
    {
        stopping = true;
        request.Abort();
        output?.Stop();
        output?.Dispose();
        output = null;
        State = PlaybackState.Stopped;
    }

    private void Read()
    {
        try {
            using WebResponse response = request.GetResponse();
            using MpegFile decoder = new(new CountingStream(response.GetResponseStream()));
            BufferedWaveProvider audio = new(new WaveFormat(decoder.SampleRate, 16, decoder.Channels)) {
                BufferDuration = TimeSpan.FromMilliseconds(bufferMilliseconds)
            };
            buffer = audio;
            // A tenth of a second of 16-bit samples per read.
            byte[] samples = new byte[audio.WaveFormat.BlockAlign * Math.Max(1, decoder.SampleRate / 10)];
            int count;
            while (!stopping && (count = decoder.ReadSamplesInt16(samples, 0, samples.Length)) > 0) {
                // Waits while the buffer is too full for the block, so no audio is discarded.
                while (!stopping && audio.BufferLength - audio.BufferedBytes < count) {
                    Thread.Sleep(50);
                }
                if (!stopping) {
                    audio.AddSamples(samples, 0, count);
                }
            }
        }
        catch (Exception ex) {
            // Stop aborts the request, so whatever that throws is expected and not reported.
            if (!stopping) {
                System.Diagnostics.Trace.TraceError(ex.ToString());
                error = ex switch {
                    WebException { Response: HttpWebResponse http }
                        => $"La emisora respondió con el error HTTP {(int)http.StatusCode} ({http.StatusDescription}).",
                    InvalidDataException => "La emisora no envía audio MP3.",
                    _ => "No se pudo conectar con la emisora: " + ex.Message
                };
            }
        }
        finally {
            ended = true;
        }
    }

    /// <summary>
    /// Read-only wrapper whose Position counts the bytes read; MpegFile reads Position, which a
    /// network stream does not support.
    /// </summary>
    private sealed class CountingStream : Stream {
        private readonly Stream source;
        private long count;

        public CountingStream(Stream source)
            => this.source = source;

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();

        public override long Position {
            get => count;
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = source.Read(buffer, offset, count);
            this.count += read;
            return read;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
            => throw new NotSupportedException();

        public override void SetLength(long value)
            => throw new NotSupportedException();

        public override void Write(byte[] buffer, int offset, int count)
            => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                source.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
