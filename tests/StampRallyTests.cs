/*
 * Runs the built client end to end against a local game server process, feeding it typed commands
 * on standard input under faketime so the device clock holds a chosen moment, and checks the text
 * it prints for its screen. The Server fixture starts once for the test class on a free loopback
 * port, and tests wait for it through its constructor. Run starts a fresh client for every call,
 * so progress carries from one call to the next only through a save directory made by NewSave and
 * passed in again.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Tests;

// Starts the game server stand-in once for the tests.
public sealed class Server : IDisposable
{
    public readonly string Url;
    readonly Process process;

    public Server()
    {
        int port = StampRallyTests.FreePort();
        Url = "http://127.0.0.1:" + port + "/";
        // The server's only argument is the port. Reading its first output line makes the
        // constructor return only after the server has printed something, before any test sends a
        // request.
        process = Process.Start(new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "GameServer.dll"), port.ToString() }) { RedirectStandardOutput = true })!;
        process.StandardOutput.ReadLine();
    }

    /// <summary>
    /// Kill ends the server when xUnit disposes the fixture after the class's tests.
    /// </summary>
    public void Dispose() { process.Kill(); }
}

// Each test drives the start as a user would, with typed commands, and reads what the screen shows.
public class StampRallyTests : IClassFixture<Server>
{
    readonly string url;
    public StampRallyTests(Server server) { url = server.Url; }

    /// <summary>
    /// Binding to port 0 lets the OS assign an unused loopback port, which is read back and
    /// released so another process can bind it. Test 131 also uses it for a URL where nothing
    /// listens.
    /// </summary>
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Each call makes a new empty temporary directory. It becomes the client's config home, so
    /// saves start empty unless the same path is passed to several Run calls.
    /// </summary>
    static string NewSave() { return Directory.CreateTempSubdirectory("ar18").FullName; }

    // Runs the start with the commands at the date given (device local time, held still) and returns what
    // the screen showed after the last one.
    string Run(string commands, string date = "2016-12-01 12:00:00", string save = null, string serverUrl = null)
    {
        var info = new ProcessStartInfo("faketime") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (string arg in new[] { "-f", date, "dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"), serverUrl ?? url }) info.ArgumentList.Add(arg);
        info.Environment["XDG_CONFIG_HOME"] = save ?? NewSave();
        // Only wall-clock time is faked. The monotonic clock keeps running, so timers the client
        // measures from it, such as the wait commands, still advance.
        info.Environment["FAKETIME_DONT_FAKE_MONOTONIC"] = "1";
        using Process process = Process.Start(info)!;
        // Commands are separated by "; " and become one line each: "lost point; found point" is
        // sent as two lines. Closing stdin then gives the client end of input after the last
        // command.
        process.StandardInput.Write(commands.Replace("; ", "\n"));
        process.StandardInput.Close();
        // Standard error is drained in the background and discarded. Otherwise a full error pipe
        // could stall the child while standard output is read to its end.
        process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // The result starts on the line after the one holding the last "\n> " prompt, so only what
        // the last command printed remains. If there is no prompt, the whole output is returned.
        int last = output.LastIndexOf("\n> ");
        return last < 0 ? output : output.Substring(output.IndexOf('\n', last + 1) + 1);
    }

    /// <summary>
    /// Stamps(6, 8) gives "found stamp6; lost stamp6; found stamp7; lost stamp7; found stamp8; lost
    /// stamp8", which is to - from + 1 stamps.
    /// </summary>
    static string Stamps(int from, int to) { return string.Join("; ", Enumerable.Range(from, to - from + 1).Select(i => "found stamp" + i + "; lost stamp" + i)); }

    [Fact]
    public void PointMarkerGetsThePointOnceADay()
    {
        string save = NewSave();
        string first = Run("found point", save: save);
        Assert.Contains("point get: ポイントゲット！", first);
        Assert.Contains("point: 1", first);
        Assert.DoesNotContain("menu:", first);
        // The same save on the same day makes the second find report the point as already taken.
        string again = Run("lost point; found point", save: save);
        Assert.Contains("point no get: 取得済みです", again);
        Assert.Contains("menu: [menu]", Run("found point; lost point", save: save));
    }

    [Fact]
    public void PointMarkerShowsTheErrorOfAFailedRequest()
    {
        Assert.Contains("modal alert: [modal alert] | 接続エラー / 時間をおいてから、もう一度お試しください。", Run("found point", serverUrl: "http://127.0.0.1:" + FreePort() + "/"));

        var listener = new HttpListener();
        string odd = "http://127.0.0.1:" + FreePort() + "/";
        listener.Prefixes.Add(odd);
        listener.Start();
        // GetContextAsync is called once, so only the first request is answered. Disposing the
        // writer closes the output stream and ends that response with a body the client rejects.
        listener.GetContextAsync().ContinueWith(c => { using var w = new StreamWriter(c.Result.Response.OutputStream); w.Write("Granted 5"); });
        Assert.Contains("modal alert: [modal alert] | 取得エラー / アプリを再起動してください。", Run("found point", serverUrl: odd));
        listener.Stop();
    }

    [Fact]
    public void StampOnAnEventDayIsSavedForTheChecklist()
    {
        string save = NewSave();
        string found = Run("found stamp6", "2016-11-10 09:00:00", save);
        Assert.Contains("stamp get: スタンプゲット！", found);
        Assert.Contains("stamp name: スタンプ6", found);
        Assert.Contains("stamp no get: スタンプ取得済みです", Run("found stamp6", "2016-11-10 10:00:00", save));
        string list = Run("open Event2daysStamp", "2016-11-10 11:00:00", save);
        Assert.Contains("desc: イベント1日目 / スタンプ 1/17", list);
        Assert.Contains("stamp row(Clone): 1 | スタンプ6 | [day1 check]\n", list);
        Assert.Contains("stamp row(Clone): 2 | スタンプ7\n", list);
    }

    [Fact]
    public void StampCountsOnlyWithinTheEventDates()
    {
        // These are the last second before the first event day, the last second of the second day,
        // and the first second after it. Only the middle one counts the stamp.
        string before = Run("found stamp6", "2016-11-09 23:59:59");
        Assert.Contains("menu: [menu]", before);
        Assert.DoesNotContain("stamp", before);
        Assert.Contains("スタンプ6", Run("found stamp6", "2016-11-11 23:59:59"));
        Assert.Contains("menu: [menu]", Run("found stamp6", "2016-11-12 00:00:00"));
    }

    [Fact]
    public void ObjectMarkerCyclesItsObjects()
    {
        string found = Run("found object");
        Assert.Contains("change button: [change button]\n", found);
        Assert.Contains("object 1: shown", found);
        Assert.Contains("object 3: shown", Run("found object; tap prev"));
        Assert.Contains("object 1: shown", Run("found object; tap prev; tap next"));
        string lost = Run("found object; lost object");
        Assert.DoesNotContain("object", lost);
        Assert.DoesNotContain("change button", lost);
        Assert.Contains("menu: [menu]", lost);
    }

    [Fact]
    public void TenthStampOfADayUnlocksItsCharacters()
    {
        string save = NewSave();
        // Stamps 6 to 14 are nine finds. Stamp15 in the next call is the tenth, and its unlock
        // stays in the save for later calls at the default date.
        Assert.DoesNotContain("day1", Run(Stamps(6, 14) + "; found chara", "2016-11-10 12:00:00", save));
        string shown = Run(Stamps(15, 15) + "; found chara", "2016-11-10 12:00:00", save);
        Assert.Contains("day1 floor: A0 y=180", shown);
        Assert.Contains("change button", shown);
        Assert.Contains("day1 wall: B", Run("found chara; tap prev", save: save));
        Assert.Contains("day1 wall: B7", Run("found chara; tap prev; camera 2.588 9.659 -10", save: save));
        Assert.Contains("day1 floor: A", Run("found chara; tap next; tap next", save: save));
    }

    [Fact]
    public void CharacterFollowsTheViewAndWarnsWhenSteep()
    {
        string save = NewSave();
        Run(Stamps(6, 15), "2016-11-10 12:00:00", save);
        // The view from (0, 12, -10) is atan(12/10), about 50.2° above the horizontal, which
        // warns. From y = 11.8 it is about 49.7°, which shows the character.
        string steep = Run("camera 0 12 -10; found chara", save: save);
        Assert.Contains("message: 斜めから見てね", steep);
        Assert.DoesNotContain("day1 floor", steep);
        string flatter = Run("camera 0 12 -10; found chara; camera 0 11.8 -10", save: save);
        Assert.Contains("message: 後ろからも見れるよ！", flatter);
        Assert.Contains("day1 floor: A0", flatter);
        Assert.DoesNotContain("message", Run("found chara", save: save));
        // Both views sit about 10 units out in x-z. Their horizontal angles from the -z axis are
        // atan(3.746/9.272), about 22.0°, and atan(3.907/9.205), about 23.0°, and they pick
        // different floor variants.
        Assert.Contains("day1 floor: A0", Run("camera 3.746 5 -9.272; found chara", save: save));
        Assert.Contains("day1 floor: A7", Run("camera 3.907 5 -9.205; found chara", save: save));
    }

    [Fact]
    public void VideoPlaysAndPausesTwoSecondsAfterLoss()
    {
        Assert.Contains("video screen: PLAYING, shown", Run("found video"));
        // After the marker is lost, the video is still playing at 1.9 seconds and paused by 2.5
        // seconds.
        Assert.Contains("video screen: PLAYING\n", Run("found video; lost video; wait 1.9"));
        Assert.Contains("video screen: PAUSED\n", Run("found video; lost video; wait 2.5"));
    }

    [Fact]
    public void EventDayShowsAnInformationAlert()
    {
        Assert.Contains("info alert: [info alert] | イベント開催日！", Run("", "2016-11-11 23:59:59"));
        // Tapping ok closes the alert. At the next second, after the event, it is not shown at
        // all.
        Assert.DoesNotContain("info alert", Run("tap ok", "2016-11-11 23:59:59"));
        Assert.DoesNotContain("info alert", Run("", "2016-11-12 00:00:00"));
    }

    [Fact]
    public void ChecklistListsTheStampsAndCloses()
    {
        string list = Run("open Event2daysStamp", "2016-11-01 00:00:00");
        Assert.Contains("desc: イベント開催まであと9日", list);
        Assert.Contains("stamp row(Clone): 17 | スタンプ22", list);
        Assert.DoesNotContain("stamp row", Run("open Event2daysStamp; back"));
    }

    [Fact]
    public void ChecklistTextFollowsTheDate()
    {
        string save = NewSave();
        Assert.Contains("desc: イベント開催まであと少し！", Run("open Event2daysStamp", "2016-11-09 13:00:00"));
        Run(Stamps(6, 6), "2016-11-10 12:00:00", save);
        Assert.Contains("desc: イベント2日目 / <color=yellow>スタンプ 10/17</color>", Run(Stamps(7, 16) + "; open Event2daysStamp", "2016-11-11 12:00:00", save));
        Assert.Contains("desc: イベントは終了しました / 1日目 1/17 / 2日目 10/17", Run("open Event2daysStamp", "2016-11-12 00:00:00", save));
    }

    [Fact]
    public void InfoScreenOpensLinksAndCommands()
    {
        string info = Run("open Info");
        Assert.Contains("info button 1: 2016/11/01 / スタンプラリー開催のお知らせ\n", info);
        Assert.Contains("info button 2: スタンプ帳 (MiddleLeft)", info);
        Assert.Contains("info row(Clone): 2016/10/20 | 公式サイト", info);
        string link = Run("open Info; row 1");
        // Row 1 plays the menu sound and then opens its link. Row 3 plays no sound, and button 2
        // swaps the info screen for the checklist.
        Assert.Contains("sound: MenuManager\nopen url: https://example.com/", link);
        string command = Run("open Info; button 2");
        Assert.Contains("desc: ", command);
        Assert.DoesNotContain("info", command);
        Assert.DoesNotContain("sound", Run("open Info; row 3"));
    }

    [Fact]
    public void MarkSpriteTurnsEachFrame()
    {
        // After one second of frames, the mark sprite reports its y rotation as 70.
        Assert.Contains("mark: mark y=70", Run("wait 1"));
    }
}
