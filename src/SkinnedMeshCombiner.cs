/*
 * Merges every active SkinnedMeshRenderer under this object into one renderer on the object itself
 * when Start runs. Bone lists are appended renderer by renderer, with weight indices shifted to
 * match. Each renderer's main texture is packed into one atlas, whose rects remap that mesh's UVs.
 * The result uses the "_matMale" material from Resources, and the source objects are destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinnedMeshCombiner : MonoBehaviour {
    void Start() {
        Combine();
    }

    void Combine() {
        SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        // BoneWeight list
        List<Transform> boneList = new List<Transform>();
        List<BoneWeight> boneWeights = new List<BoneWeight>();

        List <CombineInstance> combineInstances = new List<CombineInstance> ();
        List <Texture2D> textures = new List<Texture2D>();
        int subMeshCount = 0;
        foreach (var sf in skinnedMeshRenderers)
        {
            // Counts submeshes, but vertexCounts below is filled per renderer.
            subMeshCount= subMeshCount + sf.sharedMesh.subMeshCount;
        }
        int[] vertexCounts = new int[subMeshCount];
        // First boneList slot for the current renderer. Weights are shifted by it because each
        // source mesh indexes its own bones array from zero; with a first renderer of 20 bones,
        // the second's bone 3 becomes 23.
        int boneOffset = 0;
        for (int i = 0; i < skinnedMeshRenderers.Length; i++) {
            SkinnedMeshRenderer SmeshRenderer = skinnedMeshRenderers[i];
            BoneWeight[] sourceWeights = SmeshRenderer.sharedMesh.boneWeights;
            foreach (var sourceWeight in sourceWeights) {
                BoneWeight bw = sourceWeight;
                bw.boneIndex0 += boneOffset; 
                bw.boneIndex1 += boneOffset; 
                bw.boneIndex2 += boneOffset; 
                bw.boneIndex3 += boneOffset; 
                boneWeights.Add(bw);
            }
            boneOffset += SmeshRenderer.bones.Length;
            // Bones are appended even when renderers share transforms, so boneList can hold
            // duplicates; the offsets stay consistent with that.
            foreach (var bone in SmeshRenderer.bones)
                boneList.Add(bone);

            // A renderer with no texture adds a white one, so the packed rects keep mesh order.
            if (SmeshRenderer.material.mainTexture != null)
            {
                textures.Add(SmeshRenderer.GetComponent<Renderer>().material.mainTexture as Texture2D);
            }
            else
            {
                textures.Add(Texture2D.whiteTexture);
            }
            CombineInstance ci = new CombineInstance();
            ci.mesh = SmeshRenderer.sharedMesh;
            vertexCounts[i] = ci.mesh.vertexCount;
            // The merged mesh lies in this object's local space, as its bind poses take it.
            ci.transform = transform.worldToLocalMatrix * SmeshRenderer.transform.localToWorldMatrix;
            combineInstances.Add(ci);
            Destroy(SmeshRenderer.gameObject);
        }
        //bindPoses
        List<Matrix4x4> bindPoses = new List<Matrix4x4>();
        // One bind pose per boneList entry in the same order, because the shifted weight indices
        // refer to both arrays.
        for (int i = 0; i < boneList.Count; i++) {
            // Bind poses use each bone's current pose, so the merge must happen while the
            // character is in its reset pose.
            bindPoses.Add(boneList[i].worldToLocalMatrix * transform.localToWorldMatrix);
        }
        SkinnedMeshRenderer r = gameObject.AddComponent<SkinnedMeshRenderer>();
        r.sharedMesh = new Mesh();
        // With both flags true, all submeshes merge into one to match the single atlas material,
        // and each instance's matrix is baked into its vertices. Vertices are concatenated in
        // instance order, which the UV loop relies on.
        r.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);
        //Texuring
        Texture2D texture = new Texture2D(128, 128);
        Rect[] packingResult = texture.PackTextures(textures.ToArray(), 0);

        // Mesh.uv returns a copy, so the remapped array has to be written back below.
        Vector2[] uvs = r.sharedMesh.uv;
        Vector2[] packedUvs = new Vector2[uvs.Length];

        int meshIndex = 0;
        int meshStart = 0;
        // Walks the concatenated vertices and advances meshIndex when i passes the end of the
        // current mesh's range. With counts of 100 and 50, vertices 0 to 99 use rect 0 and 100 to
        // 149 use rect 1. A UV x of 0.2 in a rect spanning 0.5 to 1 becomes 0.6.
        for (int i = 0; i < packedUvs.Length; i++)
        {
            if (i >= vertexCounts[meshIndex]+meshStart)
            {
                meshStart = meshStart + vertexCounts[meshIndex];
                meshIndex = meshIndex+1;
            }
            packedUvs[i].x = Mathf.Lerp(packingResult[meshIndex].xMin, packingResult[meshIndex].xMax, uvs[i].x);
            packedUvs[i].y = Mathf.Lerp(packingResult[meshIndex].yMin, packingResult[meshIndex].yMax, uvs[i].y);
        }
        // Assigning mainTexture changes the loaded material asset itself, so every renderer
        // sharing "_matMale" shows this atlas.
        Material mat = Resources.Load("_matMale") as Material;
        mat.mainTexture = texture;
        r.sharedMesh.uv = packedUvs;
        r.sharedMaterial = mat; 
        // The weight count must equal the merged vertex count, and bind poses must match bones in
        // number and order.
        r.bones = boneList.ToArray();
        r.sharedMesh.boneWeights = boneWeights.ToArray();
        r.sharedMesh.bindposes = bindPoses.ToArray();
        r.sharedMesh.RecalculateBounds();
    }
}
