using System;
using UnityEngine;

[Serializable]
public class GrassMesh
{
	public Mesh Mesh;

	public int Vertices
	{
		get { return Mesh.vertices.Length; }
	}

	public int Triangles
	{
		get { return Mesh.triangles.Length / 3; }
	}
}
