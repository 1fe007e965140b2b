using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent (typeof(MeshFilter))]

public class CarBodyCombine : MonoBehaviour {

	void Start() {
		// Example: a root scale of 2 gives 0.5, which is applied as this object's local scale at
		// the end.
		float factor = 1.0f/transform.root.localScale.x;
		Quaternion parentRotation = transform.rotation;
		Vector3 parentPosition = transform.position;
		Vector3 parentLocalScale = new Vector3(factor, factor, factor);
		
		//Temporarily set the root transforms rotation to identity
		transform.position = Vector3.zero;
		// With this object at the origin and unrotated, each child's localToWorldMatrix gives its
		// place relative to this object.
		transform.rotation = Quaternion.identity;
		
		//In my case - the wheel meshes all came from mesh filters attached to children, so we'll get those first
		MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[filters.Length];
		//CombineMeshes requires a mesh instance, so we'll create one here.  Prb not most efficient, but works
		Mesh wheelMesh = new Mesh();
		
		var matrix = transform.localToWorldMatrix;
		
		//Now the actual call to CombineMeshes - for the purposes of your frame rate, this won't 
		//be needed when the game is running, so performance isn't too much of a concern, and we can afford 
		//this kind of inefficiency.
		for (int i = 0; i < filters.Length; i++)
		{
			// GetComponentsInChildren also returns this object's own MeshFilter.
			if(filters[i].gameObject.activeInHierarchy)
			{ //Necessary to make sure our child filters are active, duh
				combine[i].subMeshIndex = 0;
				combine[i].mesh = filters[i].sharedMesh;
				//Getting a bit tricky now - CombineMeshes needs an array of instances in relation to the roots transform - y'know, I think I'll just let the forums explain this way -->
				//http://forum.unity3d.com/threads/15078-Combining-meshes
				combine[i].transform = filters[i].transform.localToWorldMatrix;
			}
		}
		
		//Now the final bit of craziness - create and set the meshFilters mesh to be the combined mesh
		wheelMesh.CombineMeshes(combine);
		// The combined mesh replaces this object's mesh, so the child meshes are no longer needed.
		transform.GetComponent<MeshFilter>().sharedMesh = wheelMesh;
		
		for (int i = 0; i < transform.childCount; i++) 
		{
			// The reflection probe child is kept.
			if(transform.GetChild(i).name != "Reflection Probe")
			{
				// Destroy waits until the end of the frame, so childCount stays the same while
				// this loop runs.
				Destroy(transform.GetChild(i).gameObject);
			}
		}
		
		transform.rotation = parentRotation;
		transform.position = parentPosition;
		transform.localScale = parentLocalScale;
		// The collider is added last, so it is built from the combined mesh.
		gameObject.AddComponent<MeshCollider>();
	}

}
