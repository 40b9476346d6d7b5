/*
 * Shared base for the launcher tests. xUnit constructs it per test and disposes it afterwards. The
 * constructor makes sure the local content server is running, then points the data paths at a
 * fresh temporary folder and copies in APIConfig.json. It resets the version and plan, captures
 * console output in Output, and signs in. Start then builds the scene, and the helpers drive it
 * through Player and read its text rendering line by line. Parallel runs are disabled because
 * Application, Console, PlayerPrefs and the server are shared process state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test signs in, builds the launcher's scene as the start does, with PlayerPrefs and data
/// folders of its own, against the content server on 127.0.0.1, and gives input as a user types it.
/// </summary>
public abstract class LauncherTest : IDisposable
{
    /// <summary>
    /// Walks up from the test binaries to the first folder that holds "stubs".
    /// </summary>
    static readonly string Root = FindRoot(AppContext.BaseDirectory);
    /// <summary>
    /// One server process for all tests. StartServer reuses it unless it has exited, for example
    /// after a test called StopServer.
    /// </summary>
    static Process _server;
    readonly TextWriter _console = Console.Out;
    readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    protected readonly StringWriter Output = new StringWriter();

    protected LauncherTest()
    {
        StartServer();
        // Puts the stub executables first on PATH, joined with ':' as on Unix.
        Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs", "path") + ":" + Environment.GetEnvironmentVariable("PATH"));
        Application.persistentDataPath = Path.Combine(_folder, "persistent");
        Application.dataPath = Path.Combine(_folder, "Launcher_Data");
        // The copied config is fresh per test, so a test may overwrite it, as the failed-fetch
        // test does.
        Directory.CreateDirectory(Application.streamingAssetsPath);
        File.Copy(Path.Combine(Root, "src", "StreamingAssets", "APIConfig.json"), Path.Combine(Application.streamingAssetsPath, "APIConfig.json"));
        Application.version = "1";
        Billing.SetPlanForTest(0);
        Console.SetOut(Output);
        LauncherScene.SignIn("42", "Ada Lovelace", "ada@school.example", "ada");
    }

    static string FindRoot(string folder) => Directory.Exists(Path.Combine(folder, "stubs")) ? folder : FindRoot(Path.GetDirectoryName(folder));

    static void StartServer()
    {
        if (_server != null && !_server.HasExited) return;
        _server = Process.Start("python3", $"\"{Path.Combine(Root, "stubs", "content_server.py")}\"");
        // Kills the server when the test host process exits.
        AppDomain.CurrentDomain.ProcessExit += (s, e) => StopServer();
        // Polls the server's port up to 100 times, sleeping 50 ms after each refused connection,
        // for about 5 s. It returns without error either way.
        for (int i = 0; i < 100; i++, Thread.Sleep(50))
            try
            {
                new TcpClient("127.0.0.1", 8765).Dispose();
                return;
            }
            catch (SocketException) { }
    }

    protected static void StopServer()
    {
        // Tests call this to make downloads fail; the next test's constructor starts the server
        // again.
        _server.Kill();
        _server.WaitForExit();
    }

    /// <summary>Builds the scene and waits for the catalogue and its pictures.</summary>
    protected static void Start()
    {
        LauncherScene.Build();
        // Ready once the Information text is no longer empty and every tile Picture line shows a
        // loaded picture.
        WaitFor(() => Line("Canvas/ExploreTab/Information") is string info && !info.EndsWith("\"\"")
            && Screen.Where(l => l.Contains("/Picture colour")).All(l => l.Contains(" picture ")));
    }

    /// <summary>Runs the frames until the condition holds, for 8 seconds at most.</summary>
    protected static void WaitFor(Func<bool> condition)
    {
        // 160 frames of 0.05 s is 8 s. On timeout it returns quietly and the assertion that
        // follows reports the failure.
        for (int i = 0; i < 160 && !condition(); i++) Player.Wait(0.05f);
    }

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands) Player.Command(command);
    }

    /// <summary>
    /// Renders the scene again on every read, so each use sees the current frame.
    /// </summary>
    protected static string[] Screen => Player.Show().Split(Environment.NewLine);

    /// <summary>The shown line of the active object at path, or null.</summary>
    protected static string Line(string path) => Screen.FirstOrDefault(l => l == path || l.StartsWith(path + " "));

    /// <summary>
    /// Passing true also finds inactive objects.
    /// </summary>
    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);

    /// <summary>
    /// Reaches private instance fields, such as the tile's _toggleMode.
    /// </summary>
    protected static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

    protected const string Items = "Canvas/ExploreTab/Items/", Guide = "Canvas/HybridClassroomTab/Guide/", Popup = "ConfirmationPopup(Clone)/";

    public void Dispose()
    {
        // Restores the console before the temporary folder is deleted.
        Console.SetOut(_console);
        Directory.Delete(_folder, true);
    }
}
