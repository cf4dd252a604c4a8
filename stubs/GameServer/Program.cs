// The game server stand-in as a console program: serves until its input closes or it is stopped.
using System;
using System.Threading;
using GameServerStandIn;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8765");
        using var server = new GameServer().Start(port);
        Console.WriteLine("[server] listening on " + server.BaseUrl);
        Thread.Sleep(Timeout.Infinite);
    }
}
