/*
 * Checks the outfit logic through the scene and PlayerPrefs. Clicking "ChangeCloth" with a
 * category steps that category's saved index and wraps at the end. The character then shows only
 * the saved piece of each category, and pieces that clash are hidden and saved as hidden. Piece,
 * Shown and Change look pieces up by name under "MainMale_Free", including inactive ones; Change
 * clicks and then runs a frame, so state is read after the change applies. Dressed gives each
 * piece its own texture colour, bone and x offset, so the map and garage tests can trace every
 * merged vertex, bone and texel back to its source piece.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OutfitTests : GameTest
{
    /// <summary>
    /// Inactive children must be searched too, because hidden pieces are inactive; First throws
    /// when no descendant has the name, so the test fails at the lookup.
    /// </summary>
    static GameObject Piece(string name) => GameObject.Find("MainMale_Free").GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    /// <summary>
    /// activeSelf reads the piece's own flag, so a piece counts as shown whatever its parents'
    /// state.
    /// </summary>
    static bool Shown(string name) => Piece(name).activeSelf;
    /// <summary>
    /// The frame after the click lets the change apply before PlayerPrefs and active flags are
    /// read.
    /// </summary>
    static void Change(string category) { Assert.True(Program.Click("ChangeCloth", category)); Frames(); }

    [Fact]
    public void ChangeClothStepsWithWrapSavesAndSwapsClashingPieces()
    {
        CharactersScene.Build();
        Frames();
        // A fresh build saves Hats as 3, and one click wraps it to 0 below, so 3 is the last hat
        // index before the wrap.
        Assert.Equal(3, PlayerPrefs.GetInt("Hats"));
        // The default top is Tops_2, and with it neither Body_1 nor Body_Arm_1 shows.
        Assert.True(Shown("Tops_2") && !Shown("Tops_1") && !Shown("Tops_3") && !Shown("Body_1") && !Shown("Body_Arm_1"));

        // Hats wraps from 3 to 0 and shows Hats_1, which clashes with Hairs_1: the hair is hidden
        // and Hairs is saved as 3.
        Change("Hats");
        Assert.Equal(0, PlayerPrefs.GetInt("Hats"));
        Assert.True(Shown("Hats_1") && !Shown("Hairs_1"));
        Assert.Equal(3, PlayerPrefs.GetInt("Hairs"));

        // Tops steps from Tops_2 to Tops_3, and with Tops_3 Body_Arm_1 shows.
        Change("Tops");
        Assert.True(Shown("Tops_3") && !Shown("Tops_2") && !Shown("Body_1") && Shown("Body_Arm_1"));
        // A second click wraps from Tops_3 straight to Tops_1 with 0 saved, so tops wrap after
        // index 2 while hats wrap after 3.
        Change("Tops");
        Assert.Equal(0, PlayerPrefs.GetInt("Tops"));
        Assert.True(Shown("Tops_1") && !Shown("Tops_3") && !Shown("Body_1") && Shown("Body_Arm_1"));
        // Hairs_1 hides Hats_2 and Hats_3; the worn Hats_1 stays, and stays saved.
        Change("Hairs");
        Assert.True(Shown("Hats_1") && Shown("Hairs_1") && PlayerPrefs.GetInt("Hats") == 0);
    }

    [Fact]
    public void TheDefaultOutfitIsWrittenOnceAndEachCategoryShowsOnlyItsSavedPiece()
    {
        // The first build writes the default outfit; the later rebuild must keep the saved values
        // rather than write the default again.
        CharactersScene.Build();
        Frames();
        Change("Hats");
        Change("Bottoms");
        // Whatever the rebuild shows can only come from what PlayerPrefs held before Relaunch.
        Relaunch();
        CharactersScene.Build();
        Frames();
        Assert.Equal(0, PlayerPrefs.GetInt("Hats"));
        // Hats stays 0, and Bottoms, stepped once from the default Bottoms_3, has wrapped to
        // Bottoms_1.
        Assert.True(Shown("Hats_1") && !Shown("Hats_2") && Shown("Bottoms_1") && !Shown("Bottoms_3"));
        // Hairs was saved as 3 when the hat hid it: no hair shows.
        Assert.False(Shown("Hairs_1") || Shown("Hairs_2") || Shown("Hairs_3"));
        // With Bottoms_1 and the rest of this outfit, Body_Legs_2 shows rather than Body_Legs_1.
        Assert.True(!Shown("Body_Legs_1") && Shown("Body_Legs_2"));
    }

    /// <summary>The character as a map or garage holds it: piece k skinned to Hips and its own bone
    /// "Bone k", with a texture of red k, placed k along x; a probe; its components off until the merge.</summary>
    static ClothChange Dressed(string name)
    {
        GameObject human = CharactersScene.BuildCharacter();
        human.name = name;
        var change = human.GetComponent<ClothChange>();
        // The probe and the position, rotation and scale fields get distinct values, so the tests
        // can see where the merge puts the probe and the character.
        change.reflectionProbe = Add<ReflectionProbe>("Probe", human.transform);
        change.position = new Vector3(5, 1, 2);
        change.rotation = new Vector3(0, 90, 0);
        change.scale = Vector3.one * 2;
        // These components start disabled so the map test can see them turned back on after the
        // merge.
        human.AddComponent<CharacterController>().enabled = false;
        human.AddComponent<Animator>().enabled = false;
        human.AddComponent<EditorIK>().enabled = false;
        Transform hips = Make("Hips", human.transform).transform;
        var pieces = human.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        for (int k = 0; k < pieces.Length; k++)
        {
            var texture = new Texture2D(4, 4);
            // All 16 texels of piece k are red k, so any texel sampled from the atlas names its
            // piece.
            texture.SetPixels32(Enumerable.Repeat(new Color32((byte)k, 0, 0, 255), 16).ToArray());
            pieces[k].sharedMaterial = new Material((Shader)null) { mainTexture = texture };
            // Bone index 0 is the shared Hips and index 1 is the piece's own "Bone k"; the weights
            // below put each whole vertex on index 1.
            pieces[k].bones = new[] { hips, Make("Bone" + k, hips).transform };
            // Offsetting piece k by k along x puts its vertices between x k and k+0.5, so a merged
            // vertex's truncated x gives k: for piece 3, vertex (0.5,0,0) lands at 3.5 and
            // truncates to 3.
            pieces[k].transform.localPosition = new Vector3(k, 0, 0);
            pieces[k].sharedMesh = new Mesh
            {
                vertices = new[] { Vector3.zero, Vector3.right * 0.5f, Vector3.up },
                uv = new[] { new Vector2(0.3f, 0.3f), new Vector2(0.7f, 0.3f), new Vector2(0.3f, 0.7f) },
                triangles = new[] { 0, 1, 2 },
                boneWeights = Enumerable.Repeat(new BoneWeight { boneIndex0 = 1, weight0 = 1 }, 3).ToArray()
            };
        }
        return change;
    }

    [Fact]
    public void InAMapTheShownPiecesMergeIntoOneSkinnedMeshWithOnePackedTexture()
    {
        ClothChange change = null;
        int bare = 0;
        // The hook builds the character as City loads, so the merge sees it as a map holds it;
        // bare records the beard's index, and its texture is removed to test an untextured piece.
        Host.SceneLoaded = scene =>
        {
            change = Dressed("MainMale");
            var beard = change.GetComponentsInChildren<SkinnedMeshRenderer>(true).First(r => r.name == "Beards_2");
            bare = (int)beard.transform.localPosition.x;
            beard.sharedMaterial.mainTexture = null;
        };
        SceneManager.LoadScene("City");
        // Two frames let the scene load and the merge run.
        Frames(2);
        GameObject human = change.gameObject;
        Transform male = human.transform.Find("Male");
        var merged = male.GetComponent<SkinnedMeshRenderer>();
        // Shown by default: Beards_2 Bottoms_3 Eyewears_2 Gloves_2 Hairs_1 Moustaches_2 Shoes_2 Tops_2 Body_Hands_2.
        Assert.Equal(new[] { "Probe" }, male.Cast<Transform>().Select(t => t.name));
        Mesh mesh = merged.sharedMesh;
        // Nine shown pieces of three vertices each give 27 vertices.
        Assert.Equal(27, mesh.vertexCount);
        // 18 bones are two per piece, with Hips counted again for each of the nine.
        Assert.Equal(18, merged.bones.Length);
        var material = (Material)Resources.Load("_matMale");
        Assert.Same(material, merged.sharedMaterial);
        var atlas = (Texture2D)material.mainTexture;
        for (int v = 0; v < 27; v++)
        {
            // Each vertex's bone is still "Bone k" for its own piece k, read from its truncated x.
            Assert.Equal("Bone" + (int)mesh.vertices[v].x, merged.bones[mesh.boneWeights[v].boneIndex0].name);
            Vector2 uv = mesh.uv[v];
            // The UV scaled by the atlas size picks the texel, and its red channel must match the
            // piece.
            Color32 texel = atlas.GetPixel((int)(uv.x * atlas.width), (int)(uv.y * atlas.height));
            // A piece with no texture gets a white rect of its own.
            Assert.Equal((int)mesh.vertices[v].x == bare ? 255 : (byte)mesh.vertices[v].x, texel.r);
        }
        // Nine distinct truncated x values show that each shown piece kept its own offset.
        Assert.Equal(9, mesh.vertices.Select(p => (int)p.x).Distinct().Count());
        Assert.Same(change.reflectionProbe.transform, merged.probeAnchor);
        Assert.Same(male, change.reflectionProbe.transform.parent);
        // After the merge the disabled components are on and the position and scale fields are
        // applied; rotation is not checked here.
        Assert.True(human.GetComponent<CharacterController>().enabled && human.GetComponent<Animator>().enabled && human.GetComponent<EditorIK>().enabled);
        Assert.Equal(new Vector3(5, 1, 2), human.transform.position);
        Assert.Equal(Vector3.one * 2, human.transform.localScale);
        // In City the character named "MainMale" gets the "MainMaleDriver" controller.
        Assert.Equal("MainMaleDriver", human.GetComponent<Animator>().runtimeAnimatorController.name);
        Assert.True(human.activeSelf);
    }

    [Fact]
    public void InAGarageTheMergedCharacterIsPlacedAndHiddenAndTheFreeWalkerGetsNoDriverController()
    {
        ClothChange change = null;
        // The character starts at x 3, so the merge runs away from the origin before the character
        // is moved.
        Host.SceneLoaded = scene => (change = Dressed("MainMale_Free")).transform.position = new Vector3(3, 0, 0);
        SceneManager.LoadScene("Garage");
        Frames(2);
        // In Garage the merged character ends hidden and at the position field.
        Assert.False(change.gameObject.activeSelf);
        Assert.Equal(new Vector3(5, 1, 2), change.transform.position);
        var merged = change.transform.Find("Male").GetComponent<SkinnedMeshRenderer>();
        Mesh mesh = merged.sharedMesh;
        Assert.Equal(27, mesh.vertexCount);
        // Merged away from the origin, then moved: the mesh lies in Male's space, piece k at k along
        // x, and the bones skin each vertex where it lies.
        for (int v = 0; v < 27; v++)
        {
            int b = mesh.boneWeights[v].boneIndex0;
            Assert.Equal("Bone" + (int)mesh.vertices[v].x, merged.bones[b].name);
            // The bone matrix times the bindpose maps the vertex to where that bone skins it; this
            // must equal Male's transform of the raw vertex, so the bindposes fit the bones after
            // the move.
            Vector3 skinned = (merged.bones[b].localToWorldMatrix * mesh.bindposes[b]).MultiplyPoint3x4(mesh.vertices[v]);
            Assert.True(Vector3.Distance(merged.transform.TransformPoint(mesh.vertices[v]), skinned) < 1e-3f);
        }

        // Loading Forest shows the same character again with its Animator on, but a character
        // named "MainMale_Free" gets no controller.
        SceneManager.LoadScene("Forest");
        Frames(2);
        Assert.True(change.gameObject.activeSelf && change.GetComponent<Animator>().enabled);
        Assert.Null(change.GetComponent<Animator>().runtimeAnimatorController);
    }
}
