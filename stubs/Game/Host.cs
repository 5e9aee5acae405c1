// Stand-in for the game client's start-up and console: it builds the scene that the engine would
// load, runs about thirty frames a second and takes one console command a line.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Host
{
	private static ConcurrentQueue<string> lines = new ConcurrentQueue<string>();

	public static void Main()
	{
		LoadScene<GrassSpawn>();
		new Thread(ReadLines) { IsBackground = true }.Start();
		while (true)
		{
			string line;
			// Commands run between frames.
			if (lines.TryDequeue(out line))
			{
				if (line == "quit")
				{
					return;
				}
				Run(line);
			}
			MonoBehaviour.Frame();
			Thread.Sleep(33);
		}
	}

	// The scene that the engine would load: a main camera at the origin and a grass spawner of one
	// placeholder blade, a single triangle.
	public static T LoadScene<T>() where T : GrassSpawn, new()
	{
		MainCamera.mainCamera = new GameObject("Main Camera").AddComponent<Camera>();
		GrassMesh blade = new GrassMesh();
		blade.Mesh = new Mesh();
		blade.Mesh.vertices = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(0.1f, 0f, 0f), new Vector3(0f, 1f, 0f) };
		blade.Mesh.triangles = new int[] { 0, 1, 2 };
		T spawner = new GameObject("Grass").AddComponent<T>();
		spawner.Types = new GrassMesh[] { blade };
		return spawner;
	}

	private static void ReadLines()
	{
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			lines.Enqueue(line);
		}
		lines.Enqueue("quit");
	}

	public static void Run(string line)
	{
		string[] words = line.Split(' ');
		string rest = line.Substring(words[0].Length).Trim();
		GrassSpawn[] spawners = Object.FindObjectsOfType<GrassSpawn>();
		switch (words[0])
		{
			case "grass":
				GrassSpawn.SetEnabled(bool.Parse(rest));
				break;
			case "camera":
				MainCamera.mainCamera.transform.position = new Vector3(float.Parse(words[1]), 0f, float.Parse(words[2]));
				break;
			case "keys":
				foreach (string key in words.Skip(1))
				{
					Input.keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), key));
				}
				break;
			case "menu":
				MethodInfo item = typeof(GrassSpawn).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).First(method => method.GetCustomAttributes(typeof(ContextMenu), false).Any(menu => ((ContextMenu)menu).menuItem == rest));
				foreach (GrassSpawn spawner in spawners)
				{
					item.Invoke(spawner, null);
				}
				break;
			case "set":
				FieldInfo field = typeof(GrassSpawn).GetField(words[1]);
				foreach (GrassSpawn spawner in spawners)
				{
					field.SetValue(spawner, Convert.ChangeType(words[2], field.FieldType));
				}
				break;
			case "connect":
				Network.Net.cl.Connect(rest);
				break;
			case "patches":
				foreach (GrassSpawn spawner in spawners)
				{
					Debug.Log("GrassSpawn: MeshCount " + spawner.MeshCount + ", VertexCount " + spawner.VertexCount + ", TriangleCount " + spawner.TriangleCount);
				}
				foreach (GrassPatch patch in Object.FindObjectsOfType<GrassPatch>())
				{
					Debug.Log("Grass Patch " + patch.transform.position + ": " + patch.Mesh.vertices.Length + " vertices, " + patch.Mesh.triangles.Length / 3 + " triangles");
				}
				break;
			default:
				Debug.Log("Unknown command: " + line);
				break;
		}
	}
}
