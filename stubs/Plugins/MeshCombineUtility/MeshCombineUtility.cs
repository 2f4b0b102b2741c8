// Stand-in for the standard-assets MeshCombineUtility: there is no renderer here, so Combine returns a new empty Mesh.
using UnityEngine;

public class MeshCombineUtility
{
	public struct MeshInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
	{
		return new Mesh();
	}
}
