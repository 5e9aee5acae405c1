using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The client check would end this process, whose assemblies are not the game's, so this spawner has a
// Start of its own; the check is tested through the launcher.
public class TestSpawn : GrassSpawn
{
	private void Start()
	{
	}
}

public class GrassTests : IDisposable
{
	private TestSpawn spawner = Host.LoadScene<TestSpawn>();

	public void Dispose()
	{
		spawner.Remove(false);
		Object.Destroy(spawner.gameObject);
	}

	private static GrassPatch[] Patches()
	{
		return Object.FindObjectsOfType<GrassPatch>();
	}

	private static void Frames(float seconds)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (DateTime.Now < end)
		{
			MonoBehaviour.Frame();
		}
	}

	[Fact]
	public void GrassOnBuildsPatchesAroundTheCameraAndOffFreesThem()
	{
		GrassSpawn.SetEnabled(true);
		Assert.Equal(100, Patches().Length);
		Assert.All(Patches(), patch => Assert.NotEmpty(patch.Mesh.vertices));
		Assert.Equal(-150f, Patches().Min(patch => patch.transform.position.x));
		GrassSpawn.SetEnabled(false);
		Assert.Empty(Patches());
	}

	[Fact]
	public void ForceRespawnsPatchesThatDidNotMoveWithTheSameGrass()
	{
		GrassSpawn.SetEnabled(true);
		GrassPatch patch = Patches()[0];
		Mesh mesh = patch.Mesh;
		GrassSpawn.RefreshAll(false);
		Assert.Same(mesh, patch.Mesh);
		GrassSpawn.RefreshAll(true);
		Assert.NotSame(mesh, patch.Mesh);
		Assert.Equal(mesh.vertices, patch.Mesh.vertices);
		GrassSpawn.RemoveAll(false);
		Assert.Empty(Patches());
	}

	[Fact]
	public void ContextMenuRebuildsWithNewSettings()
	{
		GrassSpawn.SetEnabled(true);
		Host.Run("set PatchCount 2");
		Host.Run("menu Refresh");
		Assert.Equal(4, Patches().Length);
	}

	[Fact]
	public void EnabledSpawnerRefreshesAfterASecondAndDisabledLeavesInstances()
	{
		GrassSpawn.SetEnabled(true);
		spawner.Remove(false);
		Frames(1.2f);
		Assert.Equal(100, Patches().Length);
		Object.Destroy(spawner.gameObject);
		Assert.DoesNotContain(spawner, GrassSpawn.Instances);
	}

	[Fact]
	public void TooDenseLayoutLogsAndBuildsNothing()
	{
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		spawner.PatchSize = 200;
		GrassSpawn.SetEnabled(true);
		Assert.Contains("Grass density too high for the selected patch size!", output.ToString());
		Assert.Empty(Patches());
	}

	[Fact]
	public void PatchesFollowTheCameraWithNewGrass()
	{
		GrassSpawn.SetEnabled(true);
		GrassPatch patch = Patches()[0];
		Vector3 position = patch.transform.position;
		Mesh mesh = patch.Mesh;
		MainCamera.mainCamera.transform.position = new Vector3(100f, 0f, 40f);
		Frames(2f);
		Assert.Equal(position.x + 90f, patch.transform.position.x);
		Assert.NotEqual(mesh.vertices, patch.Mesh.vertices);
	}

	[Fact]
	public void FillingKeepsTheCutoffAndTapering()
	{
		spawner.MeshCutoff = 1f;
		GrassSpawn.SetEnabled(true);
		Assert.All(Patches(), patch => Assert.Empty(patch.Mesh.vertices));
		spawner.MeshCutoff = 0f;
		spawner.MeshTapering = 1f;
		GrassSpawn.RefreshAll(true);
		Assert.All(Patches(), patch => Assert.Equal(spawner.MeshCount * 3, patch.Mesh.vertices.Length));
		// Blades shrink to nothing at half the grid's width from the camera.
		float[] heights = Patches().Select(patch => patch.Mesh.vertices.Max(vertex => vertex.y)).ToArray();
		Assert.InRange(heights.Max(), 0.4f, 0.5f);
		Assert.Equal(0f, heights.Min());
	}
}
