// The start: resets the world, builds the scene, runs frames in real time and takes typed
// commands, one a line: click PATH, wait SECONDS, send OBJECT METHOD [ARG], show [PATH], quit.
// Paths start below the Canvas ("loading/Login") unless they name a root object. The API base
// comes from the first argument or GAME_API; the data folder from GAME_DATA.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

public static class Program
{
    public static void Main(string[] args)
    {
        string api = args.FirstOrDefault(a => !a.StartsWith("--")) ?? Environment.GetEnvironmentVariable("GAME_API") ?? "http://127.0.0.1:8765/game/";
        Host.Verbose = args.Contains("--verbose");
        Host.Reset();
        Scene.Build(api);
        Console.WriteLine("[start] scene built, API at " + api + "; commands: click PATH, wait SECONDS, send OBJECT METHOD [ARG], show [PATH], quit");

        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0, resumeAt = 0;
        int idleFrames = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            Host.Frame((float)Math.Min(now - last, 0.1));
            last = now;
            idleFrames = Host.Idle ? idleFrames + 1 : 0;
            if (now >= resumeAt && idleFrames > 2 && commands.TryTake(out var command))
            {
                Console.WriteLine("> " + command);
                var parts = command.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                try
                {
                    idleFrames = 0;
                    switch (parts[0])
                    {
                        case "quit": return;
                        case "wait": resumeAt = now + double.Parse(parts[1]); break;
                        case "click": Host.Click(Full(string.Join(" ", parts.Skip(1)))); break;
                        case "send": Send(parts); break;
                        case "show": Show(parts.Length > 1 ? string.Join(" ", parts.Skip(1)) : "Canvas"); break;
                        default: Console.WriteLine("error: unknown command " + parts[0]); break;
                    }
                }
                catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
            Thread.Sleep(15);
        }
    }

    static string Full(string path)
    {
        return Host.FindPath(path) != null ? path : "Canvas/" + path;
    }

    static void Send(string[] parts)
    {
        var target = Host.FindPath(Full(parts[1])) ?? GameObject.Find(parts[1]);
        if (target == null) throw new InvalidOperationException("no object " + parts[1]);
        target.SendMessage(parts[2], parts.Length > 3 ? parts[3] : "");
    }

    /// <summary>
    /// Prints the active screens, the visible texts under the path with their paths (those of a
    /// hidden path as it would show them), and what is playing.
    /// </summary>
    static void Show(string path)
    {
        var root = Host.FindPath(Full(path));
        if (root == null) throw new InvalidOperationException("no object at " + path);
        if (!root.activeInHierarchy) Console.WriteLine("  " + path + " is hidden");
        foreach (var screen in Host.FindPath("Canvas").transform)
            if (((Transform)screen).gameObject.activeSelf && root.name == "Canvas") Console.WriteLine("  screen " + ((Transform)screen).name);
        foreach (var t in new[] { root.transform }.Concat(Host.Below(root.transform)))
        {
            var text = t.gameObject.GetComponents<Text>().FirstOrDefault();
            if (text != null && ShownBelow(t, root.transform) && text.color.a > 0 && !string.IsNullOrEmpty(text.text))
            {
                string at = Host.PathOf(t);
                Console.WriteLine("  " + (at.StartsWith("Canvas/") ? at.Substring(7) : at) + ": " + text.text.Replace("\n", "\\n"));
            }
        }
        foreach (var p in Host.Playing()) Console.WriteLine("  playing " + p);
    }

    static bool ShownBelow(Transform t, Transform root)
    {
        for (; t != root; t = t.parent) if (!t.gameObject.activeSelf) return false;
        return true;
    }
}
