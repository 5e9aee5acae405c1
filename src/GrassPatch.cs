using System;
using System.Collections;
using System.Linq;
using System.Threading;
using UnityEngine;

public class GrassPatch : MonoBehaviour
{
	public GrassSpawn Spawner;
	// The patch's cell in the spawner's grid.
	public int I;
	public int J;
	public Mesh Mesh;
	private bool placed;

	// Puts the patch on its cell of the grid centred on the anchor's cell; true when it moved or had
	// no place yet.
	public bool Shift()
	{
		int size = Spawner.PatchSize;
		Vector3 anchor = Spawner.Anchor.position;
		float x = ((int)Math.Floor(anchor.x / size) + I - Spawner.PatchCount / 2) * size;
		float z = ((int)Math.Floor(anchor.z / size) + J - Spawner.PatchCount / 2) * size;
		if (placed && transform.position.x == x && transform.position.z == z)
		{
			return false;
		}
		placed = true;
		transform.position = new Vector3(x, 0f, z);
		return true;
	}

	public void Spawn()
	{
		Fill(Spawner.MainMeshInfo, Spawner.Anchor.position, transform.position);
		SetMesh(Spawner.MainMeshInfo);
	}

	public IEnumerator SpawnAsync()
	{
		GrassMeshInfo info = Spawner.ThreadMeshInfo;
		Vector3 anchor = Spawner.Anchor.position;
		Vector3 position = transform.position;
		Thread thread = new Thread(() => Fill(info, anchor, position));
		thread.Start();
		while (thread.IsAlive)
		{
			yield return CoroutineEx.waitForEndOfFrame;
		}
		SetMesh(info);
	}

	private void Fill(GrassMeshInfo info, Vector3 anchor, Vector3 position)
	{
		int size = Spawner.PatchSize;
		float halfWidth = Spawner.PatchCount * size / 2f;
		// The same cell always grows the same grass.
		System.Random random = new System.Random((int)position.x * 7919 ^ (int)position.z);
		info.VertexCount = 0;
		info.IndexCount = 0;
		for (int n = 0; n < Spawner.MeshCount; n++)
		{
			Vector3 point = new Vector3((float)random.NextDouble() * size, 0f, (float)random.NextDouble() * size);
			// A try whose weight falls under the cutoff places nothing.
			if (random.NextDouble() < Spawner.MeshCutoff)
			{
				continue;
			}
			Mesh mesh = Spawner.Types[random.Next(Spawner.Types.Length)].Mesh;
			// Grass shrinks with its distance from the anchor, by up to MeshTapering at half the
			// grid's width and beyond.
			float dx = position.x + point.x - anchor.x;
			float dz = position.z + point.z - anchor.z;
			float scale = Spawner.MeshScaling * (1f - Spawner.MeshTapering * Math.Min((float)Math.Sqrt(dx * dx + dz * dz) / halfWidth, 1f));
			int first = info.VertexCount;
			foreach (Vector3 vertex in mesh.vertices)
			{
				info.Vertices[info.VertexCount++] = new Vector3(point.x + vertex.x * scale, vertex.y * scale, point.z + vertex.z * scale);
			}
			foreach (int index in mesh.triangles)
			{
				info.Triangles[info.IndexCount++] = first + index;
			}
		}
	}

	private void SetMesh(GrassMeshInfo info)
	{
		Mesh = new Mesh();
		Mesh.vertices = info.Vertices.Take(info.VertexCount).ToArray();
		Mesh.triangles = info.Triangles.Take(info.IndexCount).ToArray();
	}
}
