// Each test starts the server stand-in (a free port, short rounds), points the game at it, builds the
// scenes through the player's own code and steps frames until a bounded wait.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs server.js under node on a loopback port, found by binding port 0 and releasing it, with the
/// port and a 14-second round length passed through the environment. The constructor then steps
/// game frames until the server's output holds its readiness line.
/// </summary>
public sealed class Server : IDisposable
{
    public readonly int port;
    public readonly List<string> output = new List<string>();
    readonly Process process;

    public Server()
    {
        var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "stubs/server/server.js"))) dir = Path.GetDirectoryName(dir);
        var start = new ProcessStartInfo("node", "server.js") { WorkingDirectory = Path.Combine(dir, "stubs/server"), RedirectStandardOutput = true };
        start.Environment["PORT"] = port.ToString();
        start.Environment["ROUND_SECONDS"] = "14";
        process = Process.Start(start);
        // The handler runs on a reader thread while Printed runs on the test thread, so both lock
        // output; a null line marks the end of the stream, which Printed skips.
        process.OutputDataReceived += (sender, e) => { lock (output) output.Add(e.Data); };
        process.BeginOutputReadLine();
        GameTest.Until(() => Printed("stand-in on"));
    }

    public bool Printed(string text) { lock (output) return output.Any(line => line != null && line.Contains(text)); }

    /// <summary>
    /// Fields are name, value pairs in turn, so an odd count throws and a repeated name keeps its
    /// last value; the body is parsed as JSON whatever the status code.
    /// </summary>
    public JToken Post(string name, params string[] fields)
    {
        var form = new Dictionary<string, string>();
        for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        using var client = new HttpClient();
        var response = client.PostAsync($"http://127.0.0.1:{port}/fga/WebServiceModule/{name}/", new FormUrlEncodedContent(form)).Result;
        return JToken.Parse(response.Content.ReadAsStringAsync().Result);
    }

    public void Dispose()
    {
        // Kills the whole process tree; a second Dispose after the process has exited only waits,
        // which matters when a test disposes the server itself.
        if (!process.HasExited) process.Kill(true);
        process.WaitForExit();
    }
}

public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Standard error is redirected here once per run, so Log grows across tests and a test wanting
    /// only new output notes Log.Length first.
    /// </summary>
    static readonly StringWriter log = new StringWriter();
    protected readonly Server server = new Server();

    static GameTest()
    {
        Console.SetError(log);
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "greenchakri-tests-" + Environment.ProcessId + ".json");
        Scenes.Register();
    }

    protected GameTest()
    {
        // The server field is initialized before this body runs, so its port is known here; these
        // URLs are process-wide, and with test parallelization disabled only one test's URLs are
        // in place at a time.
        Environment.SetEnvironmentVariable("GAME_BASE_URL", $"http://127.0.0.1:{server.port}/fga/");
        Environment.SetEnvironmentVariable("GAME_SOCKET_URL", $"ws://127.0.0.1:{server.port}/socket.io/?EIO=4&transport=websocket");
        PlayerPrefs.DeleteAll();
        Screen.SetResolution(1920, 1080, true);
        Player.Command("net on");
        Load("Login");
    }

    public void Dispose()
    {
        // Returns to Login while the server is still running, then stops it and steps 0.3 seconds
        // of frames before the next test starts.
        Load("Login");
        server.Dispose();
        Wait(0.3);
    }

    protected static string Log => log.ToString();
    protected static string Scene => SceneManager.GetActiveScene().name;

    public static void Until(Func<bool> condition, double seconds = 30)
    {
        var clock = Stopwatch.StartNew();
        // The condition is checked before any frame, so an already true condition returns at once;
        // each miss fails past the limit with the screen text, else steps one frame and sleeps 10
        // ms.
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "Timed out; the screen:\n" + Player.ScreenText());
            PlayerLoop.Step();
            Thread.Sleep(10);
        }
    }

    protected static void Wait(double seconds)
    {
        var clock = Stopwatch.StartNew();
        Until(() => clock.Elapsed.TotalSeconds >= seconds);
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        UntilScene(scene, 5);
    }

    // The scene is loaded and its scripts have started
    protected static void UntilScene(string scene, double seconds)
    {
        Until(() => Scene == scene, seconds);
        PlayerLoop.Step();
    }

    // What the screen shows at an object's path, or null
    protected static string Shown(string path) => ShownAll(path).FirstOrDefault();

    /// <summary>
    /// Each screen line reads path, colon, space, value; a line such as balanceText: 100000 gives
    /// 100000, and every match is returned in screen order.
    /// </summary>
    protected static IEnumerable<string> ShownAll(string path) => Player.ScreenText().Split('\n')
        .Where(line => line.StartsWith(path + ": ")).Select(line => line.Substring(path.Length + 2));

    protected static void Do(params string[] commands)
    {
        // Every command must be accepted except quit, whose result is ignored; one frame follows
        // the whole batch.
        foreach (string command in commands) Assert.True(Player.Command(command) || command == "quit");
        PlayerLoop.Step();
    }

    protected string Status(string userid) => (string)server.Post("getUserByUserid", "userid", userid)["user_status"];

    protected void OpenLobby(string userid)
    {
        Player.SignIn(userid);
        Load("Dashboard");
    }

    protected void OpenGame(string userid)
    {
        OpenLobby(userid);
        Do("click btnGreenChakri");
        UntilScene("GreenChakri", 3);
        Until(() => Shown("gameIdText") != null);
    }

    // The lobby sends status 0 when paused, the game when it loses focus; both when quitting
    protected void AssertPauseAndQuitSendStatusZero()
    {
        Until(() => Status("1001") == "1");
        Do("pause");
        Until(() => Status("1001") == "0");
        // Status is set back to 1 on the server so that the 0 awaited after quit comes from
        // quitting, not from the pause.
        server.Post("userInfoUpdate", "ur_id", "1", "user_status", "1");
        Do("quit");
        Until(() => Status("1001") == "0");
    }

    // Waits for a round with two seconds of betting or more left
    protected static void UntilBetting() => Until(() => int.TryParse(Shown("timerText"), out int sec) && sec >= 12);
}
