// Stand-in for the game's launcher, the process that the client check looks for: it lays the runtime's
// core assemblies among the game's, runs the game under Mono with its own input and output, and waits.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

public static class ExampleLauncher
{
	public static void Main(string[] args)
	{
		string folder = AppDomain.CurrentDomain.BaseDirectory;
		string managed = Path.Combine(folder, "Game_Data", "Managed");
		// Mono shows another process by the file name of its runtime, so the launcher first starts itself
		// again under a copy of the runtime that bears its name.
		if (args.Length == 0)
		{
			File.Copy("/proc/self/exe", Path.Combine(folder, "ExampleLauncher"), true);
			Run(Path.Combine(folder, "ExampleLauncher"), "\"" + typeof(ExampleLauncher).Assembly.Location + "\" game");
			return;
		}
		// The game's MD5 loads Mono.Security as well.
		Assembly[] assemblies = { typeof(object).Assembly, typeof(Process).Assembly, typeof(Enumerable).Assembly, Assembly.Load("Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756") };
		foreach (Assembly assembly in assemblies)
		{
			File.Copy(assembly.Location, Path.Combine(managed, Path.GetFileName(assembly.Location)), true);
		}
		Run("mono", "\"" + Path.Combine(managed, "Assembly-CSharp.dll") + "\"");
	}

	private static void Run(string fileName, string arguments)
	{
		ProcessStartInfo start = new ProcessStartInfo(fileName, arguments);
		start.UseShellExecute = false;
		// The game names its files with backslashes.
		start.EnvironmentVariables["MONO_IOMAP"] = "all";
		Process.Start(start).WaitForExit();
	}
}
