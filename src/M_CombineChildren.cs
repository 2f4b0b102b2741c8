using System;
using System.Collections;
using UnityEngine;



/// <summary>
/// combine_children combine child meshe at start and then disable them
/// </summary>
[AddComponentMenu("Mesh/Combine Children")]
public class M_CombineChildren : MonoBehaviour {

	/// Whether to produce triangle strips instead of triangles where possible.
	/// This can get better performance on some systems, but can also be slower and bloat the mesh on others. Test first
	public bool generateTriangleStrips = true;
	
	
	void Start () {
		Component[] filters = GetComponentsInChildren(typeof(MeshFilter));
		// Converts each child's world matrix into this object's local space, so the combined mesh
		// lines up under it.
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		Hashtable materialToMesh = new Hashtable();
		
		// Groups the mesh pieces of all enabled child renderers by shared material, then hides
		// each source renderer.
		for (int i=0;i<filters.Length;i++)
		{
			MeshFilter filter = (MeshFilter)filters[i];
			Renderer curRenderer = filters[i].renderer;
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance ();
			instance.mesh = filter.sharedMesh;
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null)
			{
				instance.transform = myTransform * filter.transform.localToWorldMatrix;
				
				Material[] materials = curRenderer.sharedMaterials;
				for (int m=0;m<materials.Length;m++)
				{
					// Materials beyond the submesh count reuse the last submesh, so the index
					// never exceeds the mesh.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);
					
					// Keys by the material reference, so equal but separate material assets end up
					// in separate meshes.
					ArrayList objects = (ArrayList)materialToMesh[materials[m]];
					if (objects != null)
					{
						objects.Add(instance);
					}
					else
					{
						objects = new ArrayList ();
						objects.Add (instance);
						materialToMesh.Add (materials[m], objects);
					}
				}
				
				curRenderer.enabled = false;
			}
		}
		
		foreach (DictionaryEntry de in materialToMesh)
		{
			ArrayList elements = (ArrayList)de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
			
			// We have a maximum of one material, so just attach the mesh to our own game object
			if (materialToMesh.Count == 1) 
			{
				// Make sure we have a mesh filter & renderer
				if (GetComponent(typeof(MeshFilter)) == null)
					gameObject.AddComponent(typeof(MeshFilter));
				
				if (GetComponent("MeshRenderer") == null)
					gameObject.AddComponent("MeshRenderer");
				
				MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
				
				renderer.material = (Material) de.Key;
				renderer.enabled = true;
			} 
			else 
			{
				// We have multiple materials to take care of, build one mesh / gameobject for each material
				// and parent it to this object
				
				GameObject go = new GameObject("Combined mesh");
				go.transform.parent = transform;
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localPosition = Vector3.zero;
				go.AddComponent(typeof(MeshFilter));
				
				go.AddComponent("MeshRenderer");
				go.renderer.material = (Material) de.Key;
				
				MeshFilter filter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
			}
		}
	}

}
