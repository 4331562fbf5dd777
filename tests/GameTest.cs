using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using GeneralAds.Common;
using Main.Game;
using UnityEngine;
using Xunit;

// The engine stand-in is global state
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh install: new PlayerPrefs folder, engine reset, saved data forgotten.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Drag points for stage 0-0-0 in canvas units: six points trace five lines, the square's four
    /// sides and then one diagonal back to the lower right.
    /// </summary>
    protected static readonly Vector2[] Route000 = { new Vector2(-200, 200), new Vector2(200, 200), new Vector2(200, -200), new Vector2(-200, -200), new Vector2(-200, 200), new Vector2(200, -200) };
    /// <summary>
    /// Drag points for stage 0-0-2: four points trace three lines and end where they began.
    /// </summary>
    protected static readonly Vector2[] Route002 = { new Vector2(-200, 200), new Vector2(200, 200), new Vector2(0, -250), new Vector2(-200, 200) };
    protected readonly List<string> log = new List<string>();
    /// <summary>
    /// A new GUID per test instance, so no test reads PlayerPrefs files written by another.
    /// </summary>
    private readonly string dataPath = Path.Combine(Path.GetTempPath(), "oneline-test-" + Guid.NewGuid());

    protected GameTest()
    {
        // Set before Host.Reset and Restart so that the prefs of this test live under its own
        // folder.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        Host.Reset();
        Restart();
    }

    public virtual void Dispose()
    {
        // Variables that single tests set; clearing them keeps them out of the next test, which
        // runs in the same process because parallel runs are disabled.
        foreach (var name in new[] { "UNITY_HOST_MAP", "UNITY_APP_VERSION", "APPSFLYER_CONVERSION" })
        {
            Environment.SetEnvironmentVariable(name, null);
        }
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
    }

    /// <summary>The app quits (PlayerPrefs are written) and starts again.</summary>
    protected void Restart()
    {
        // Saved before the reset, as a quitting app writes its prefs, so the values survive the
        // relaunch.
        PlayerPrefs.Save();
        Host.Reset();
        foreach (var type in new[] { typeof(ItemPersistanceInfo), typeof(ApplicationPersistanceInfo), typeof(MetricsPersistanceInfo), typeof(StageClearPersistanceInfo) })
        {
            // Each type's base class holds a private static field named instance; setting it to
            // null drops the cached singleton of that type.
            type.BaseType.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        AdSwitcher.HasRemoveAdsItem = false;
        AdSwitcher.EnableInterstitial = true;
        AdSwitcher.EnableResumeInterstitial = false;
        ABTest.Restore();
        // Static ad state lives outside the host, so it is set back by reflection: no ad recorded
        // as shown and no pending video skip.
        typeof(AdSwitcherAd).GetField("shown", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(AdSwitcherAd).GetField("skipNextVideo", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(AdSwitcherConfigLoader).GetField("url", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AdSwitcherConfigLoader.Instance, null);
        log.Clear();
        // Subscribed after log.Clear, so log holds only messages from this run, each without its
        // stack trace.
        Application.logMessageReceived += (message, stackTrace, type) => log.Add(message);
    }

    /// <summary>Builds the example's scene on that stage and runs its first second.</summary>
    protected GameRootController Play(int world = 0, int area = 0, int stage = 0)
    {
        var gameRoot = Program.BuildScene(world, area, stage);
        // Runs one second of frames before returning, so the test acts on the scene after its
        // start-up.
        Host.Run(1);
        return gameRoot;
    }

    /// <summary>Taps, then lets a frame pass, as a player's next touch would.</summary>
    protected static bool Tap(string buttonName)
    {
        // The result says whether the tap reached the named button; the frame after it lets the
        // reactions to the tap run before the caller checks.
        var landed = Host.Tap(buttonName);
        Host.Frame();
        return landed;
    }

    protected bool Logged(string text)
    {
        // A substring match on any line, so a test can check part of a message.
        return log.Any(line => line.Contains(text));
    }

    protected static bool Shows(string text)
    {
        // Searches the scene printout from Host.Print for a substring.
        return Host.Print().Contains(text);
    }

    /// <summary>A one-connection-at-a-time HTTP server on 127.0.0.1 that answers with the raw response given for the path.</summary>
    protected sealed class LocalServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port; Address reads the one it chose.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public LocalServer(Func<string, string> respond)
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    using (var client = await listener.AcceptTcpClientAsync())
                    using (var reader = new StreamReader(client.GetStream()))
                    {
                        // For a request line such as GET /icon.png HTTP/1.1 the second token,
                        // /icon.png, is the path passed to respond.
                        var path = reader.ReadLine().Split(' ')[1];
                        // Headers are read and dropped up to the blank line that ends them, so the
                        // response is written only after the whole request has been read.
                        while (reader.ReadLine() != "")
                        {
                        }
                        var bytes = System.Text.Encoding.ASCII.GetBytes(respond(path));
                        await client.GetStream().WriteAsync(bytes, 0, bytes.Length);
                    }
                }
            });
        }

        public string Address
        {
            get { return "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public static string Response(string status, string header, string body = "")
        {
            // Example: Response("404 Not Found", null) gives the status line, Content-Length: 0,
            // Connection: close and a blank line; a header, when given, gets its own line before
            // Content-Length.
            return string.Format("HTTP/1.1 {0}\r\n{1}Content-Length: {2}\r\nConnection: close\r\n\r\n{3}", status, header == null ? "" : header + "\r\n", body.Length, body);
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
