using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>
/// One run of the game as the start joins it: the server stand-in in-process on a free port, a
/// fresh data folder, the start's scene, frames until the launch requests are answered.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly GameServer Server;
    public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    /// <param name="before">runs on the fresh data (saved settings, server answers) before the scene starts</param>
    public Game(Action<Game> before = null, string apiBase = null)
    {
        Server = new GameServer().Start();
        Host.Reset(DataFolder);
        before?.Invoke(this);
        Scene.Build(apiBase ?? Server.BaseUrl);
        Settle();
    }

    /// <summary>Starts the app again on the same data, as after closing it.</summary>
    public void Restart()
    {
        Host.Reset(DataFolder);
        Scene.Build(Server.BaseUrl);
        Settle();
    }

    public static ApplicationData Data { get { return ApplicationData.Instance; } }

    public void Settle() { Assert.True(Host.RunUntilIdle(), "requests still pending"); }
    public void Click(string path) { Host.Click("Canvas/" + path); Settle(); }
    public void Wait(float seconds) { Host.Wait(seconds); Settle(); }
    public void Send(string method, string arg) { GameObject.Find("NativeHelperCallBack").SendMessage(method, arg); Settle(); }

    public GameObject Object(string path) { return Host.FindPath("Canvas/" + path); }
    public bool Active(string path) { var g = Object(path); return g != null && g.activeInHierarchy; }
    public string Text(string path) { return Object(path).GetComponent<Text>().text; }
    public string Toast { get { return Text("DialogPanel/Text"); } }

    public List<GameServer.Received> Sent(string endpoint) { return Server.Requests(endpoint); }
    public Dictionary<string, string> Last(string endpoint) { return Server.Requests(endpoint).Last().Params; }
    public void Answer(string endpoint, string key, System.Text.Json.Nodes.JsonNode value) { Server.Answer(endpoint)["data"][key] = value; }

    /// <summary>A returning player who has seen the intro: the quiz opens at launch on question 1.</summary>
    public static Game AtQuiz(Action<Game> before = null)
    {
        return new Game(g =>
        {
            Data.isFirstLogin = 1;
            Data.isFirstLogin1 = 1;
            before?.Invoke(g);
        });
    }

    /// <summary>At the quiz past the first right answer, with songs that carry no red bag: a right answer opens rightPanel1.</summary>
    public static Game AtQuizWithoutRedBag()
    {
        return AtQuiz(g =>
        {
            Data.isOpen = 1;
            g.Answer("gecai/getTi", "red", 0);
        });
    }

    /// <summary>The server puts question n's right title at option n mod 3.</summary>
    public void AnswerRight(int question) { Click("mainPanel/main/option" + question % 3); }
    public void AnswerWrong(int question) { Click("mainPanel/main/option" + (question + 1) % 3); }

    /// <summary>The video reports sent with the given type.</summary>
    public List<Dictionary<string, string>> Videos(string type)
    {
        return Sent("video/in").Select(r => r.Params).Where(p => p["type"] == type).ToList();
    }

    public void Dispose()
    {
        Server.Dispose();
        try { Directory.Delete(DataFolder, true); } catch (IOException) { }
    }
}
