// The start: does the Unity player's part and no more. It builds the scenes from the scripts, signs the
// player in as the full game's Login scene would, runs the frame loop and takes typed input.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public static class Player
{
    /// <summary>
    /// Arguments: -screen-width and -screen-height each take the number after them, and any other
    /// argument is taken as the user id, with the last one winning. Each pass of the loop runs one
    /// frame, prints the screen when it is due and takes at most one typed command.
    /// </summary>
    public static void Main(string[] args)
    {
        // Numbers then read and print with a dot on any machine's locale, so the screen text and
        // typed numbers stay the same everywhere.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        string userid = null;
        for (int i = 0; i < args.Length; i++)
        {
            // The flag must be followed by an integer; a missing or non-numeric value throws here,
            // before any scene is built.
            if (args[i] == "-screen-width") UnityEngine.Screen.SetResolution(int.Parse(args[++i]), UnityEngine.Screen.height, true);
            else if (args[i] == "-screen-height") UnityEngine.Screen.SetResolution(UnityEngine.Screen.width, int.Parse(args[++i]), true);
            else userid = args[i];
        }
        Scenes.Register();
        bool printNext = false, loading = false;
        // A new scene shows after its first frame, once its scripts have started
        SceneManager.sceneLoaded += (scene, mode) => loading = true;
        // Signing in first lets the check below find the saved player and open Dashboard. If
        // sign-in fails, a player saved on an earlier run still leads to Dashboard.
        if (userid != null) SignIn(userid);
        // This only marks the scene as pending; it is built at the end of the first Step below.
        SceneManager.LoadScene(new LocalStorage().getUsers() == null ? "Login" : "Dashboard");

        var commands = new BlockingCollection<string>();
        // End of input is turned into quit, so a piped script ends the run cleanly. The background
        // flag keeps a blocked ReadLine from holding the process open.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        // A value of -1 means no wait is running; otherwise it is the Time.time at which commands
        // are taken again.
        float resumeAt = -1;
        while (!PlayerLoop.isQuitRequested)
        {
            // sceneLoaded fires inside Step, at its end. The frame that builds a scene sets
            // loading, so the continue below skips printing. The next frame reads it as loaded,
            // runs the new scripts' Awake, Start and Update, and only then prints.
            bool loaded = loading;
            loading = false;
            PlayerLoop.Step();
            // A finished wait prints the screen once. For example, wait 2 typed at Time.time 10.0
            // sets resumeAt to 12.0, and the first frame at or past 12.0 prints and clears it.
            if (resumeAt >= 0 && Time.time >= resumeAt) (resumeAt, printNext) = (-1, true);
            if (loading) continue;
            if (printNext || loaded)
            {
                printNext = false;
                Console.Write(ScreenText());
            }
            // TryTake doesn't block, so frames keep running with no input and during waits. A
            // false result from Command, which only quit gives, leaves the loop.
            if (resumeAt < 0 && commands.TryTake(out string command))
            {
                Console.WriteLine("> " + command);
                string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // A non-numeric wait time throws and ends the player.
                if (words.Length == 2 && words[0] == "wait") resumeAt = Time.time + float.Parse(words[1], CultureInfo.InvariantCulture);
                else if (Command(command)) printNext = true;
                else break;
            }
            // About 15 ms between frames caps the loop near 60 frames a second.
            Thread.Sleep(15);
        }
    }

    // Signs in as the full game's Login scene would: the server's record of the player is saved
    public static void SignIn(string userid)
    {
        // Blocks this thread until the request is done; no frames run meanwhile.
        var variables = new Variables();
        var form = new WWWForm();
        form.AddField("userid", userid);
        UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getUserByUserid/", form);
        var operation = w.SendWebRequest();
        while (!operation.isDone) Thread.Sleep(10);
        PlayerModel player = w.error == null ? JsonUtility.FromJson<PlayerModel>(w.downloadHandler.text) : null;
        // Only a reply with a userid is saved, so a failed sign-in leaves any earlier saved player
        // in place.
        if (player?.userid != null) new LocalStorage().saveUsers(player);
        else Debug.Log("Sign in failed for " + userid + ": " + (w.error ?? w.downloadHandler.text));
    }

    // One typed command; false when the player quits
    public static bool Command(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // An empty command leaves verb null and falls through to the help text; a missing argument
        // becomes "".
        string verb = words.FirstOrDefault(), arg = words.Length > 1 ? words[1] : "";
        switch (verb)
        {
            case "click":
            case "rclick":
                GameObject target = Find(arg);
                if (target == null) { Console.WriteLine("No active object named " + arg); break; }
                var button = verb == "click" ? PointerEventData.InputButton.Left : PointerEventData.InputButton.Right;
                // Every click handler on the object gets the event. A Button only acts on a left
                // click while interactable, so rclick reaches only other handlers.
                foreach (var handler in target.GetComponents<IPointerClickHandler>())
                    handler.OnPointerClick(new PointerEventData { button = button });
                break;
            case "key":
                // key 3 gives Alpha0 + 3 = Alpha3; a non-number throws out of Command and Main.
                PlayerLoop.KeyDown(KeyCode.Alpha0 + int.Parse(arg));
                break;
            case "net":
                // Any argument other than off switches the network back on.
                Application.internetReachability = arg == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "pause":
                PlayerLoop.Broadcast("OnApplicationFocus", false);
                PlayerLoop.Broadcast("OnApplicationPause", true);
                break;
            case "resume":
                PlayerLoop.Broadcast("OnApplicationFocus", true);
                PlayerLoop.Broadcast("OnApplicationPause", false);
                break;
            case "quit":
                // Scripts get OnApplicationQuit, then about a second of frames lets their
                // coroutines and posted callbacks finish before the loop ends.
                PlayerLoop.Broadcast("OnApplicationQuit");
                for (float end = Time.time + 1; Time.time < end; Thread.Sleep(15)) PlayerLoop.Step();
                return false;
            default:
                // Unknown verbs still return true, so the screen is printed again after the help.
                Console.WriteLine("Commands: click NAME, rclick NAME, key DIGIT, wait SECONDS, net off|on, pause, resume, quit");
                break;
        }
        return true;
    }

    /// <summary>
    /// With no match, FirstOrDefault gives the default tuple, whose Item1 is null; with duplicate
    /// names, the first in tree order wins.
    /// </summary>
    public static GameObject Find(string name) => PlayerLoop.ActiveObjects().FirstOrDefault(o => o.Item1.name == name).Item1;

    // The scene's name and its active objects that show something
    public static string ScreenText()
    {
        // Builds one line per shown object, such as "Canvas/Title: Hello <logo> 90deg". Objects
        // showing no text, sprite or disabled button are left out, even if rotated or scaled.
        var screen = new StringBuilder("== " + SceneManager.GetActiveScene().name + " ==\n");
        foreach (var (gameObject, path) in PlayerLoop.ActiveObjects())
        {
            var shown = gameObject.GetComponents<TMP_Text>().Where(t => t.text != "").Select(t => t.text)
                .Concat(gameObject.GetComponents<Image>().Where(i => i.sprite != null).Select(i => "<" + i.sprite.name + ">"))
                .Concat(gameObject.GetComponents<Button>().Where(b => !b.interactable).Select(b => "(off)")).ToList();
            if (shown.Count == 0) continue;
            Transform t = gameObject.transform;
            // The Transform keeps angles in [0, 360), so a turn to -90 prints as 270deg, rounded
            // to one decimal.
            if (t.eulerAngles.z != 0) shown.Add(Math.Round(t.eulerAngles.z, 1).ToString(CultureInfo.InvariantCulture) + "deg");
            if (t.localScale.x != 1 || t.localScale.y != 1) shown.Add("scale " + t.localScale.x.ToString(CultureInfo.InvariantCulture) + "x" + t.localScale.y.ToString(CultureInfo.InvariantCulture));
            screen.Append(path).Append(": ").AppendLine(string.Join(" ", shown));
        }
        return screen.ToString();
    }
}
