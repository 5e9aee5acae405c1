/*
 * Keeps a square grid of grass patches around the main camera, building the grid lazily when grass
 * is enabled and the per-patch vertex budget allows, then respawning patches one at a time from a
 * coroutine as the camera moves. Live instances sit in a static list so SetEnabled, RefreshAll and
 * RemoveAll can act on every one of them. From Start the component also hashes a fixed set of
 * managed assemblies, then every ten seconds checks running processes and loaded assemblies
 * against that snapshot, ending the game when a check fails. A key combination in Update calls
 * Checker.Check.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class GrassSpawn : MonoBehaviour, INeedsToStartDisabled, IClientComponent
{
	/// <summary>
	/// Shared by all instances; while false, InitPatches builds nothing, so Refresh leaves patches
	/// null.
	/// </summary>
	private static bool GrassEnabled = false;
	/// <summary>
	/// Kept in step with enabled components by OnEnable and OnDisable.
	/// </summary>
	public static List<GrassSpawn> Instances = new List<GrassSpawn>();
	public Material Material;
	public bool ReceiveShadows = true;
	public bool CastShadows;
	public GrassMesh[] Types;
	/// <summary>
	/// Side length of the grid, so the default of 10 yields 100 patches.
	/// </summary>
	public int PatchCount = 10;
	public int PatchSize = 30;
	/// <summary>
	/// Meshes per patch are round(MeshDensity * PatchSize * PatchSize); with defaults that is 2 *
	/// 30 * 30 = 1800.
	/// </summary>
	public float MeshDensity = 2f;
	public float MeshScaling = 0.50f;
	public float MeshCutoff = 0.2f;
	public float MeshTapering = 0.2f;
	internal Transform Anchor;
	internal GrassMeshInfo MainMeshInfo;
	/// <summary>
	/// Sized identically to MainMeshInfo in InitPatches.
	/// </summary>
	internal GrassMeshInfo ThreadMeshInfo;
	private GrassPatch[] patches;
	/// <summary>
	/// Maps an assembly file name to the lowercase hex MD5 taken in Start; Watching compares
	/// against it.
	/// </summary>
	private Dictionary<string, string> hashes = new Dictionary<string, string>();

	/// <summary>
	/// Removing first matters because InitPatches returns early while patches exist, so without it
	/// a changed flag would not rebuild or drop the grid.
	/// </summary>
	public static void SetEnabled(bool enabled)
	{
		GrassEnabled = enabled;
		RemoveAll(false);
		RefreshAll(false);
	}

	public static void RefreshAll(bool force = false)
	{
		foreach (GrassSpawn instance in Instances)
		{
			instance.Refresh(force);
		}
	}

	public static void RemoveAll(bool force = false)
	{
		foreach (GrassSpawn instance in Instances)
		{
			instance.Remove(force);
		}
	}

	public void Remove(bool force = false)
	{
		FreePatches();
	}

	/// <summary>
	/// A patch is respawned synchronously only when Shift reports it must move, or when force is
	/// set.
	/// </summary>
	public void Refresh(bool force = false)
	{
		// With no main camera transform nothing is built or spawned.
		Anchor = MainCamera.mainCamera.transform;
		if (!Anchor)
		{
			return;
		}
		InitPatches();
		// Still null when grass is disabled or the vertex budget check failed.
		if (patches == null)
		{
			return;
		}
		foreach (GrassPatch grassPatch in patches)
		{
			if (grassPatch.Shift() || force)
			{
				grassPatch.Spawn();
			}
		}
	}

	[ContextMenu("Refresh All")]
	private void RefreshAll_ContextMenu()
	{
		RemoveAll(false);
		RefreshAll(false);
	}

	[ContextMenu("Refresh")]
	private void Refresh_ContextMenu()
	{
		Remove(false);
		Refresh(false);
	}

	public int MeshCount { get; private set; }

	public int VertexCount { get; private set; }

	public int TriangleCount { get; private set; }

	/// <summary>
	/// The delayed call names Refresh_ContextMenu as a string, so renaming that method silently
	/// stops the one-second refresh used when Bootstrap is absent.
	/// </summary>
	protected void OnEnable()
	{
		Instances.Add(this);
		if (!Bootstrap.isPresent)
		{
			Invoke("Refresh_ContextMenu", 1f);
		}
	}

	protected void OnDisable()
	{
		Instances.Remove(this);
	}

	/// <summary>
	/// Does nothing if a grid already exists, so a rebuild needs FreePatches first.
	/// </summary>
	private void InitPatches()
	{
		if (patches != null)
		{
			return;
		}
		if (!GrassEnabled)
		{
			return;
		}
		StopCoroutine("UpdateCoroutine");
		patches = new GrassPatch[PatchCount * PatchCount];
		for (int i = 0; i < PatchCount; i++)
		{
			for (int j = 0; j < PatchCount; j++)
			{
				GrassPatch grassPatch = new GameObject("Grass Patch").AddComponent<GrassPatch>();
				grassPatch.Spawner = this;
				grassPatch.I = i;
				grassPatch.J = j;
				// Row-major index: with PatchCount 10, i = 2 and j = 3 land at 23.
				patches[i * PatchCount + j] = grassPatch;
			}
		}
		MeshCount = Mathf.RoundToInt(MeshDensity * PatchSize * PatchSize);
		VertexCount = 0;
		TriangleCount = 0;
		foreach (GrassMesh grassMesh in Types)
		{
			// The budget uses the largest vertex and triangle counts over all Types, so every
			// patch can hold the worst case.
			VertexCount = Mathf.Max(VertexCount, grassMesh.Vertices);
			TriangleCount = Mathf.Max(TriangleCount, grassMesh.Triangles);
		}
		VertexCount *= MeshCount;
		TriangleCount *= MeshCount;
		// With 1800 meshes, a largest type of 36 vertices gives 64800 and passes, while 37 gives
		// 66600 and frees the grid.
		if (VertexCount >= 65000)
		{
			Debug.LogError("Grass density too high for the selected patch size!");
			FreePatches();
			return;
		}
		if (!GrassEnabled)
		{
			Debug.LogError("GGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGG GGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGG GGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGG GGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGG GGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGG ");
			Debug.LogError("GGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGG GGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGG GGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGG" +
				"\tGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGG \tGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGG");
			return;
		}
		MainMeshInfo = new GrassMeshInfo(VertexCount, TriangleCount);
		ThreadMeshInfo = new GrassMeshInfo(VertexCount, TriangleCount);
		// Started by name so the string-based StopCoroutine calls can find and stop it.
		StartCoroutine("UpdateCoroutine");
	}

	/// <summary>
	/// The coroutine is stopped before patches are destroyed, and clearing the array also ends any
	/// loop still checking it.
	/// </summary>
	private void FreePatches()
	{
		if (patches == null)
		{
			return;
		}
		StopCoroutine("UpdateCoroutine");
		foreach (GrassPatch grassPatch in patches)
		{
			GameManager.Destroy(grassPatch, 0f);
		}
		patches = null;
	}

	/// <summary>
	/// Visits at most one patch per frame, and waits for a shifted patch's SpawnAsync to finish
	/// before moving on.
	/// </summary>
	private IEnumerator UpdateCoroutine()
	{
		yield return CoroutineEx.waitForEndOfFrame;
		while (patches != null)
		{
			for (int i = 0; i < patches.Length; i++)
			{
				GrassPatch grassPatch = patches[i];
				if (grassPatch.Shift())
				{
					yield return StartCoroutine(grassPatch.SpawnAsync());
				}
				else
				{
					yield return CoroutineEx.waitForEndOfFrame;
				}
				// FreePatches may run while this coroutine is suspended, so the array is rechecked
				// after every yield.
				if (patches == null)
				{
					break;
				}
			}
			yield return CoroutineEx.waitForEndOfFrame;
		}
	}

	/// <summary>
	/// Hashes are taken only for listed files present at this moment; a listed file missing now
	/// gets no entry, so a later loaded copy counts as unknown in Watching.
	/// </summary>
	private void Start()
	{
		string[] fileNames = new string[]
		{
			"Assembly-CSharp.dll", "Assembly-CSharp-firstpass.dll", "Assembly-UnityScript-firstpass.dll", "Behave.Unity.Assets.dll", "Behave.Unity.Runtime.dll", "ConvexHull.dll", "EasyAntiCheat.Client.dll", "EasyAntiCheat.Server.dll", "Facepunch.Console.dll", "Facepunch.GoogleSheets.dll",
			"Facepunch.Input.dll", "Facepunch.Network.dll", "Facepunch.Raknet.dll", "Facepunch.Rcon.dll", "Facepunch.SQLite.dll", "Facepunch.System.dll", "Facepunch.UnityEngine.dll", "I18N.CJK.dll", "I18N.dll", "I18N.MidEast.dll",
			"I18N.Other.dll", "I18N.Rare.dll", "I18N.West.dll", "Ionic.Zip.Reduced.dll", "GlitchAC.dll", "LZ4n.dll", "Mono.Data.Tds.dll", "Mono.Posix.dll", "Mono.Security.dll", "mscorlib.dll",
			"Newtonsoft.Json.dll", "protobuf-net.dll", "Rust.Data.dll", "Rust.UI.dll", "Rust.Xp.dll", "RustBuild.dll", "System.Configuration.dll", "System.Core.dll", "System.Data.dll", "System.Drawing.dll",
			"System.dll", "System.EnterpriseServices.dll", "System.Runtime.Serialization.dll", "System.Security.dll", "System.Transactions.dll", "System.Xml.dll", "System.Xml.Linq.dll", "UnityEngine.dll", "UnityEngine.Networking.dll", "UnityEngine.UI.dll",
			"websocket-sharp.dll"
		};
		foreach (string fileName in fileNames)
		{
			string path = Application.dataPath + "\\Managed\\" + fileName;
			if (File.Exists(path))
			{
				hashes.Add(fileName, Hash(File.ReadAllBytes(path)));
			}
		}
		StartCoroutine(Watching());
	}

	/// <summary>
	/// Runs for the component's lifetime, repeating every ten seconds.
	/// </summary>
	internal IEnumerator Watching()
	{
		string launcherName = "ExampleLauncher";
		while (true)
		{
			bool launcherFound = false;
			string[] forbiddenNames = new string[]
			{
				"Visual"
			};
			// Process names are compared lowercased: an exact match with the launcher name marks
			// it found, and any name containing "visual" ends the game at once.
			foreach (Process process in Process.GetProcesses())
			{
				try
				{
					string processName = process.ProcessName.ToLower();
					if (processName.Equals(launcherName.ToLower()))
					{
						launcherFound = true;
					}
					else if (forbiddenNames.Any(p => processName.Contains(p.ToLower())))
					{
						Environment.Exit(0);
					}
				}
				catch (Exception)
				{
				}
				process.Dispose();
			}
			// The game exits if no running process matched the launcher name in this pass.
			if (!launcherFound)
			{
				Environment.Exit(0);
			}
			// An assembly with no entry in hashes, whose file is missing, whose hash differs, or
			// whose Location begins with "data-" is passed to ReportCheat.
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.Location.StartsWith("data-"))
				{
					ReportCheat(assembly.FullName.Split(',')[0]);
					continue;
				}
				if (File.Exists(assembly.Location))
				{
					string fileName = Path.GetFileName(assembly.Location);
					if (hashes.ContainsKey(fileName))
					{
						string computedHash = Hash(File.ReadAllBytes(assembly.Location));
						if (hashes[fileName] != computedHash)
						{
							ReportCheat(assembly.Location);
						}
						continue;
					}
					ReportCheat(assembly.Location);
				}
				else
				{
					ReportCheat(assembly.Location);
				}
			}
			yield return new WaitForSeconds(10f);
		}
	}

	/// <summary>
	/// Returns 32 lowercase hex characters, two per MD5 byte, matching the format stored in hashes.
	/// </summary>
	private string Hash(byte[] bytes)
	{
		using (MD5 md5 = MD5.Create())
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (byte b in md5.ComputeHash(bytes))
			{
				stringBuilder.Append(b.ToString("x2").ToLower());
			}
			return stringBuilder.ToString();
		}
	}

	/// <summary>
	/// When connected, sends a console command to the server and disconnects with a message first;
	/// the process exits in either case.
	/// </summary>
	private void ReportCheat(string name)
	{
		if (Network.Net.cl.IsConnected())
		{
			ConsoleNetwork.ClientRunOnServer("dayteban cheat");
			Network.Net.cl.Disconnect("ЗА РАЗБАНОМ ПИСАТЬ В ДС ИЛИ ТГ EXAMPLE SERVER", true);
		}
		Environment.Exit(0);
	}

	/// <summary>
	/// Fires on the frame Insert is pressed while Z is held down.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Insert) && Input.GetKey(KeyCode.Z))
		{
			Checker.Check();
		}
	}
}
