/*
 * Tests the main window end to end by writing a JSON configuration into a new temporary folder,
 * building MainForm over a ConfigurationStore on that file, and pressing its buttons by designer
 * name. One test edits stations through the manager dialog, which a timer acts on once the station
 * button opens it, and then reloads the file after closing the window. The other tests point the
 * single station at a local HTTP listener that serves an MP3 body or answers 404. They wait on the
 * status label text while messages are pumped.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace StPlayer.Tests;

public class MainFormTests {
    /// <summary>
    /// Ui.TempFolder creates a new uniquely named directory, so each test instance reads and writes
    /// its own configuration file.
    /// </summary>
    private readonly string path = Path.Combine(Ui.TempFolder(), SupportClass.ConfigFileName);

    private MainForm Start(string url)
    {
        // The configuration holds one selected station, Tono, at the given URL and places the
        // window at 20, 30, which the first test checks on start and after saving.
        File.WriteAllText(path, "{ \"WinPos\": \"20, 30\", \"StationList\": [ { \"Name\": \"Tono\", \"Url\": \"" + url
            + "\" } ], \"Selected\": \"Tono\" }");
        MainForm main = new(new ConfigurationStore(path));
        main.Show();
        return main;
    }

    [Fact]
    public void StartsFromTheSavedConfigurationAndSavesAnAppliedStationOnClose()
    {
        MainForm main = Start("http://127.0.0.1/tono.mp3");
        Assert.Equal(new Point(20, 30), main.Location);
        Assert.Equal("Tono", Ui.Find<Button>(main, "StationBt").Text);

        // The handler is registered before the click that opens the manager, so its timer is
        // already running when the dialog appears.
        Ui.WhenShown<StationManagerForm>(manager => {
            Ui.Click(manager, "NewBt");
            Ui.Find<TextBox>(manager, "NameText").Text = "Jazz";
            Ui.Find<TextBox>(manager, "UrlText").Text = "http://127.0.0.1/jazz.mp3";
            Ui.Click(manager, "ApplyBt");
        });
        Ui.Click(main, "StationBt");
        Assert.Equal("Jazz", Ui.Find<Button>(main, "StationBt").Text);
        main.Close();

        ConfigData saved = new ConfigurationStore(path).Load(out _);
        // The saved list holds the new Jazz station ahead of Tono, and the window position is
        // written back unchanged.
        Assert.Equal(new[] { "Jazz", "Tono" }, saved.StationList.ConvertAll(station => station.Name));
        Assert.Equal("Jazz", saved.Selected);
        Assert.Equal(new Point(20, 30), saved.WinPos);
    }

    [Fact]
    public void PlaysAnMp3StreamUntilDetenerOrItsEnd()
    {
        using Server server = new(File.ReadAllBytes("tone.mp3"));
        using MainForm main = Start(server.Url);
        Label status = Ui.Find<Label>(main, "StatusLabel");

        Ui.Click(main, "PlayBt");
        // WaitFor pumps messages between checks, so updates from playback can reach the label.
        Ui.WaitFor(() => status.Text == "Reproduciendo");
        BufferPositionLed led = Ui.Find<BufferPositionLed>(main, "BufferLed");
        // The buffer level is read once playback starts and must later fall below this reading.
        int buffered = led.Value;
        Assert.True(buffered > 0);
        Assert.Equal("Detener", Ui.Find<Button>(main, "PlayBt").Text);
        // The output drains the buffer while playing.
        Ui.WaitFor(() => led.Value < buffered);

        // The same button, now labelled Detener, stops playback, and the status is checked without
        // waiting.
        Ui.Click(main, "PlayBt");
        Assert.Equal("Detenido", status.Text);
        Assert.Equal("Reproducir", Ui.Find<Button>(main, "PlayBt").Text);

        // The two seconds of audio, less than playback waits for, play out once the stream ends.
        Ui.Click(main, "PlayBt");
        Ui.WaitFor(() => status.Text == "Reproduciendo");
        // No click precedes this wait, so Detenido must come from the stream running out.
        Ui.WaitFor(() => status.Text == "Detenido");
    }

    [Fact]
    public void AnHttpErrorIsShownAndPlaybackStops()
    {
        using Server server = new(null);
        using MainForm main = Start(server.Url);
        // Set by the dialog handler on the timer tick, which the wait below polls for.
        string? message = null;
        Ui.WhenShown<GraphiteMessageDialog>(dialog => {
            message = dialog.Controls.OfType<Label>().Single().Text;
            Ui.ClickText(dialog, "Aceptar");
        });

        Ui.Click(main, "PlayBt");
        Ui.WaitFor(() => message is not null);

        // The server was built with no body, so it answers every request with 404.
        Assert.StartsWith("La emisora respondió con el error HTTP 404", message);
        Assert.Equal("Detenido", Ui.Find<Label>(main, "StatusLabel").Text);
    }

    /// <summary>
    /// Serves the body on 127.0.0.1, or answers 404 when there is none.
    /// </summary>
    private sealed class Server : IDisposable {
        private readonly HttpListener listener = new();

        public Server(byte[]? body)
        {
            // Binding to port 0 lets the system choose a free port, and the probe is stopped so
            // the HttpListener can take that port.
            TcpListener probe = new(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/tono.mp3";
            probe.Stop();
            // The prefix is the URL without the file name, ending in a slash.
            listener.Prefixes.Add(Url.Replace("tono.mp3", ""));
            listener.Start();
            // The background thread answers each request the same way. Once Dispose closes the
            // listener, GetContext throws, and the filter catches only that case, which ends the
            // thread.
            new Thread(() => {
                try {
                    while (true) {
                        HttpListenerContext context = listener.GetContext();
                        context.Response.StatusCode = body is null ? 404 : 200;
                        context.Response.OutputStream.Write(body ?? new byte[0], 0, body?.Length ?? 0);
                        context.Response.Close();
                    }
                }
                catch (Exception) when (!listener.IsListening) {
                }
            }) { IsBackground = true }.Start();
        }

        public string Url { get; }

        /// <summary>
        /// Closing the listener stops the serving thread through the exception filter.
        /// </summary>
        public void Dispose()
            => listener.Close();
    }
}
