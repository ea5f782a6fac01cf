/*
 * The start: does the engine's part of running the app. It takes the settings from the command
 * line, builds the assets and scenes, loads scene 0 and runs the frame loop in real time, taking a
 * person's commands from standard input (see README.md).
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
	public const string USAGE = "usage: player [--prefs FILE] [--platform NAME] [--screen WxH] [--broadcast ADDRESS] [--mic WAV] [--camera IMAGE] [--battery LEVEL] [--microphones A,B] [--cameras A,B]";

	public static int Main(string[] args)
	{
		string broadcast = "127.0.0.1";
		for (int i = 0; i < args.Length; i++)
		{
			if (!args[i].StartsWith("--") || i + 1 == args.Length)
			{
				Console.Error.WriteLine(USAGE);
				return 2;
			}
			string key = args[i].Substring(2);
			string value = args[++i];
			if (key == "broadcast")
			{
				broadcast = value;
			}
			else
			{
				Engine.Settings[key] = value;
			}
		}

		Assets.Register(broadcast);
		Engine.LoadScene(0);

		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() => {
			string l;
			while ((l = Console.ReadLine()) != null)
			{
				lines.Add(l);
			}
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		Session session = new Session();
		session.realTime = true;
		while (!Engine.IsQuitting && !lines.IsCompleted)
		{
			string line;
			if (lines.TryTake(out line))
			{
				Engine.Print("> " + line);
				try
				{
					if (!session.Run(line))
					{
						break;
					}
				}
				catch (ArgumentException e)
				{
					Engine.Print("error: " + e.Message);
				}
			}
			else
			{
				session.Frame();
			}
		}
		Engine.Print("quit");
		return 0;
	}
}
