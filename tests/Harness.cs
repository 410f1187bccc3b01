using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game as the Player starts it: the stand-in server on a loopback port, settings.txt beside
// the program pointing at it, the scene built in code and frames ticked until the first dive-in.
public class GameFixture
{
	public static int Port;

	public GameFixture() : this(new string[0])
	{
	}

	// serverArgs follow the port on the stand-in server's command line.
	protected GameFixture(params string[] serverArgs)
	{
		if (Port == 0) {
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			Port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			new Thread(() => typeof(State).Assembly.EntryPoint.Invoke(null, new object[] { new[] { Port.ToString() }.Concat(serverArgs).ToArray() })) { IsBackground = true }.Start();
			string dir = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
			string settings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.txt"));
			settings = System.Text.RegularExpressions.Regex.Replace(settings, @"127\.0\.0\.1:\d+", "127.0.0.1:" + Port);
			File.WriteAllText(Path.Combine(dir, "settings.txt"), settings);
			for (int i = 0; i < 300 && !Listening(); i++) Thread.Sleep(100);
		}
		EngineHost.Reset();
		Player.BuildScene();
		if (!Game.RunUntil(() => AppBase.doveIn, 120)) throw new TimeoutException("The game did not dive in.");
	}

	// A copy of the stand-in server's world, changed by edit, for a fixture's --world.
	protected static string World(Func<string, string> edit)
	{
		string path = Path.Combine(Directory.CreateTempSubdirectory("world").FullName, "world.json");
		File.WriteAllText(path, edit(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "world.json"))));
		return path;
	}

	static bool Listening()
	{
		try { using (new TcpClient("127.0.0.1", Port)) return true; } catch (SocketException) { return false; }
	}
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}

public static class Game
{
	// Ticks frames of 1/30 s game time until the condition holds; false once the limit has passed
	// both in game time and in real time (a loaded machine ticks fewer frames a second).
	public static bool RunUntil(Func<bool> condition, double seconds)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		for (double ticked = 0; !condition(); ticked += 1.0 / 30) {
			if (DateTime.Now > end && ticked >= seconds) return false;
			EngineHost.Tick(1f / 30f);
			Thread.Sleep(1);
		}
		return true;
	}

	// The Player as a child process in its own folder (its own PlayerPrefs), on the shared server,
	// with the commands on its input; killed after the time limit. Returns what it printed.
	public static string RunPlayer(string commands, int seconds, string args = "", params string[] env)
	{
		string dir = Directory.CreateTempSubdirectory("player").FullName;
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" " + args) {
			WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		for (int i = 0; i < env.Length; i += 2) start.Environment[env[i]] = env[i + 1];
		using (Process p = Process.Start(start)) {
			var output = p.StandardOutput.ReadToEndAsync();
			p.StandardInput.Write(commands);
			p.StandardInput.Close();
			if (!p.WaitForExit(seconds * 1000)) p.Kill(true);
			return output.Result;
		}
	}

	// Ticks for a span of game time.
	public static void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += 1f / 30f) {
			EngineHost.Tick(1f / 30f);
			Thread.Sleep(1);
		}
	}

	// True when the last GUI pass drew something with this text or style name.
	public static bool Shows(string textOrStyle)
	{
		return EngineHost.LastGui.Any(g => g.text == textOrStyle || g.style == textOrStyle);
	}
}
