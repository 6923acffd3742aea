// The short example that does Unity's part: it registers the scenes, starts the Login scene (or the one named on the
// command line), runs the frame loop in real time and takes one typed command a line (see README.md).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// One frame is 1/30 s, about 0.0333 s. The same value advances the game clock each frame and
    /// sets the real-time pacing below.
    /// </summary>
    const float FRAME_TIME = 1.0f / 30;

    public static int Main(string[] args)
    {
        Scenes.Register();
        EngineLoop.LoadScene(args.Length > 0 ? args[0] : "Login");

        BlockingCollection<string> kLines = new BlockingCollection<string>();
        // Console.ReadLine blocks, so it runs on its own thread and the frame loop only polls the
        // queue. Making it a background thread lets the process end when Main returns, even while
        // a read is still pending.
        new Thread(() =>
        {
            string strLine;
            while ((strLine = Console.ReadLine()) != null) kLines.Add(strLine);
            // Marks the end of input, which lets the check after the command loop end the program.
            kLines.CompleteAdding();
        }) { IsBackground = true }.Start();

        // No command is taken before this game time. For example, "wait 2" at time 5 sets it to 7,
        // and the frames keep running until then.
        float fWaitUntil = 0;
        while (!Application.isQuitting)
        {
            DateTime kFrameStart = DateTime.UtcNow;
            string strLine;
            // TryTake does not block, so one frame can run several commands in a row, until one of
            // them sets a later wait time.
            while (Time.time >= fWaitUntil && kLines.TryTake(out strLine))
            {
                // "quit" ends at once, and any lines still queued are dropped.
                if (strLine.Trim() == "quit") return 0;
                fWaitUntil = Command(strLine.Trim());
            }
            // When input has ended, the program exits only after the last wait has passed, so a
            // trailing "wait" still lets frames run.
            if (kLines.IsCompleted && Time.time >= fWaitUntil) return 0;
            EngineLoop.Frame(FRAME_TIME);
            // The game clock always moves by FRAME_TIME. A frame that takes longer in real time is
            // not made up, so game time can fall behind wall time.
            TimeSpan kLeft = TimeSpan.FromSeconds(FRAME_TIME) - (DateTime.UtcNow - kFrameStart);
            if (kLeft > TimeSpan.Zero) Thread.Sleep(kLeft);
        }
        return 0;
    }

    // Runs one command; gives the game time until which the next one waits.
    public static float Command(string strLine)
    {
        // The line is split into at most three parts, and the third keeps its spaces. "call OnFoo
        // a b" sends "a b" to OnFoo as one string.
        string[] kWords = strLine.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        // A blank line returns the current time, so it sets no wait.
        if (kWords.Length == 0) return Time.time;
        string strArg = kWords.Length > 1 ? kWords[1] : null;
        string strRest = kWords.Length > 2 ? kWords[2] : null;
        try
        {
            switch (kWords[0])
            {
                case "call": GameObject.Find("/SceneMaker").SendMessage(strArg, strRest); break;
                case "tap":
                    GameObject pButton = GameObject.Find(strArg);
                    string strName = pButton.name;   // [n]: the n-th (from 0) of the siblings with that name
                    // ElementAt throws when there are fewer siblings than n+1. The catch below
                    // reports this as a failed tap.
                    if (strRest != null) pButton = pButton.transform.parent.Cast<Transform>().Where(t => t.name == strName).ElementAt(int.Parse(strRest)).gameObject;
                    // A disabled first BoxCollider is reported instead of clicked. An object with
                    // no BoxCollider is clicked.
                    BoxCollider[] kColliders = pButton.GetComponents<BoxCollider>();
                    if (kColliders.Length > 0 && !kColliders[0].enabled) Console.WriteLine(strArg + " is disabled");
                    else pButton.SendMessage("OnClick");
                    break;
                case "center":
                    Transform pGrid = GameObject.Find(strArg).transform;
                    int iChild = int.Parse(strRest);
                    // An index past the last child is reported here and does not reach CenterOn.
                    if (iChild >= pGrid.childCount) Console.WriteLine(strArg + " has no child " + iChild);
                    else pGrid.GetComponent<UICenterOnChild>().CenterOn(pGrid.GetChild(iChild));
                    break;
                case "type":
                    // "type keyboard text" fills the current touch keyboard and marks it done. Any
                    // other target sets a UIInput value, and a missing text becomes an empty
                    // string.
                    if (strArg == "keyboard") { TouchScreenKeyboard.current.text = strRest; TouchScreenKeyboard.current.done = true; }
                    else GameObject.Find(strArg).GetComponent<UIInput>().value = strRest ?? "";
                    break;
                // Key names are parsed without regard to case, so "escape" and "Escape" give the
                // same KeyCode.
                case "key": EngineLoop.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), strArg, true)); break;
                case "stick": CNJoystick.SetInput(float.Parse(strArg, CultureInfo.InvariantCulture), float.Parse(strRest, CultureInfo.InvariantCulture)); break;
                // The invariant culture means "0.5" always parses with a dot, whatever the machine
                // locale.
                case "wait": return Time.time + float.Parse(strArg, CultureInfo.InvariantCulture);
                case "show": Console.Write(EngineLoop.Show()); break;
                default: Console.WriteLine("unknown command: " + strLine); break;
            }
        }
        catch (Exception e) { Console.WriteLine(kWords[0] + " failed: " + e.Message); }
        return Time.time;
    }
}
