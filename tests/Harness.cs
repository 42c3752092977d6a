using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a fresh install: its own persistentDataPath, and each Boot a fresh process of the game
/// (the start's scene, the game's static state cleared). Printed output is kept to be read.
/// </summary>
public abstract class Harness : IDisposable
{
	protected readonly string data = Path.Combine(Path.GetTempPath(), "race-test-" + Guid.NewGuid().ToString("N"));
	protected readonly StringWriter output = new StringWriter();
	readonly TextWriter oldOut = Console.Out, oldError = Console.Error;
	HttpListener listener;

	protected Harness()
	{
		Console.SetOut(output);
		Console.SetError(new StringWriter());
	}

	public void Dispose()
	{
		Console.SetOut(oldOut);
		Console.SetError(oldError);
		if (listener != null) listener.Close();
		if (Directory.Exists(data)) Directory.Delete(data, true);
	}

	protected static Communicator Stats { get { return Communicator.GetInstance(); } }

	protected Game Boot(string url = "", float timeout = 0.2f)
	{
		Communicator.instance = null;
		GameData.fpsModel = new FPSModel();
		typeof(LocalNotification).GetField("notificationBridge", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		EngineHost.Reset(data);
		return Game.Boot(url, timeout);
	}

	/// <summary>Quits the running game (saving what Unity saves) and starts it again.</summary>
	protected Game Reboot(string url = "", float timeout = 0.2f)
	{
		EngineHost.Shutdown();
		return Boot(url, timeout);
	}

	/// <summary>From the main menu: level select, Select (first level), Race.</summary>
	protected Game Race()
	{
		Game game = Boot();
		game.Press("play");
		game.Press("select");
		game.Press("race");
		return game;
	}

	protected static int FreePort()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	/// <summary>Serves stubs/server on a loopback port of the test's own, with the given status.</summary>
	protected string Serve(int status = 200)
	{
		string root = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(root, "stubs", "server"))) root = Path.GetDirectoryName(root);
		string prefix = "http://127.0.0.1:" + FreePort() + "/";
		listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		new Thread(() =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); } catch (Exception) { return; }
				byte[] body = File.ReadAllBytes(Path.Combine(root, "stubs", "server", context.Request.Url.AbsolutePath.TrimStart('/')));
				if (context.Request.Url.AbsolutePath.EndsWith(".json"))
					body = System.Text.Encoding.UTF8.GetBytes(System.Text.Encoding.UTF8.GetString(body).Replace("http://127.0.0.1:8765/", prefix));
				context.Response.StatusCode = status;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return prefix + "config.json";
	}

	protected static T Named<T>(string name) where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
	}
}
