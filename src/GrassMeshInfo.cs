using UnityEngine;

public class GrassMeshInfo
{
	public Vector3[] Vertices;
	// Three indices a triangle.
	public int[] Triangles;
	public int VertexCount;
	public int IndexCount;

	public GrassMeshInfo(int vertexCount, int triangleCount)
	{
		Vertices = new Vector3[vertexCount];
		Triangles = new int[triangleCount * 3];
	}
}
