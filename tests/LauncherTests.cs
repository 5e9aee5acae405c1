using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class LauncherTests : IDisposable
{
	private string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

	public LauncherTests()
	{
		Process.Start("cp", "-r " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../build") + " " + folder).WaitForExit();
	}

	public void Dispose()
	{
		Directory.Delete(folder, true);
	}

	private Process Start(string fileName)
	{
		ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(folder, fileName));
		start.UseShellExecute = false;
		start.RedirectStandardInput = true;
		start.RedirectStandardOutput = true;
		start.EnvironmentVariables["MONO_IOMAP"] = "all";
		return Process.Start(start);
	}

	[Fact]
	public void CleanClientStaysUpAndPassesTheHotkeyCheck()
	{
		Process game = Start("ExampleLauncher.exe");
		game.StandardInput.Write("keys Insert\nkeys Z Insert\ngrass true\npatches\nquit\n");
		string[] lines = game.StandardOutput.ReadToEnd().Split('\n');
		Assert.Single(lines, "Client check passed.");
		Assert.Contains(lines, line => line.StartsWith("Grass Patch ("));
	}

	[Fact]
	public void ChangedAssemblyIsReportedAndEndsTheGame()
	{
		Process game = Start("ExampleLauncher.exe");
		game.StandardInput.WriteLine("connect localhost:28015");
		Assert.Equal("Connected to localhost:28015", game.StandardOutput.ReadLine());
		File.AppendAllText(Path.Combine(folder, "Game_Data/Managed/UnityEngine.dll"), "x");
		game.StandardInput.WriteLine("keys Z Insert");
		Assert.Equal("Server command: dayteban cheat\nDisconnected: ЗА РАЗБАНОМ ПИСАТЬ В ДС ИЛИ ТГ EXAMPLE SERVER\n", game.StandardOutput.ReadToEnd());
	}

	[Fact]
	public void GameEndsWithoutTheLauncherOrBesideAForbiddenProcess()
	{
		Assert.True(Start("Game_Data/Managed/Assembly-CSharp.dll").WaitForExit(10000));
		File.Copy("/bin/sleep", Path.Combine(folder, "VisualTool"));
		Process tool = Process.Start(Path.Combine(folder, "VisualTool"), "60");
		Assert.True(Start("ExampleLauncher.exe").WaitForExit(10000));
		tool.Kill();
	}
}
