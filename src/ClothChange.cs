/*
 * Shows one saved piece per clothing category on the character's child object named by mainObject,
 * keeps clashing pieces hidden, and outside the Characters scene bakes the result into one skinned
 * mesh. Awake writes default choices once and registers every piece by name in the clothes
 * dictionary. GetClothes then activates each category's saved index from PlayerPrefs. ChangeCloth
 * steps a category to its next piece. Both paths pass a "Category_N" name to OptionsPassiveCloth,
 * whose lists hide pieces that clash, while OptionsActiveCloth shows body parts again.
 * RunFunctions then destroys the hidden pieces, hands the rest to SkinnedMeshCombiner, and places
 * the object for the current scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ClothChange : MonoBehaviour {
    //Garage
    public Vector3 rotation;
    public Vector3 scale;
    public Vector3 position;

    /// <summary>
    /// OptionsReflectionProbe moves this probe under the mainObject child and makes it the merged
    /// renderer's probe anchor. It is dereferenced in every scene where RunFunctions starts, so it
    /// must be assigned there.
    /// </summary>
    public ReflectionProbe reflectionProbe;

    /// <summary>
    /// Holds every clothing GameObject two levels below mainObject, keyed by its own name. The
    /// switch tables in OptionsPassiveCloth and OptionsActiveCloth look pieces up here, so their
    /// strings must match those names exactly.
    /// </summary>
    private Dictionary<string, GameObject> clothes = new Dictionary<string, GameObject>();
    /// <summary>
    /// Name of the direct child whose children are the clothing categories; every Find in this
    /// class starts from it.
    /// </summary>
    private string mainObject = "Male";

    /// <summary>
    /// The order matters: defaults must be in PlayerPrefs before GetClothes reads them, and the
    /// dictionary must be filled before GetClothes hides pieces through PassiveCloth. In the
    /// Characters scene the coroutine is skipped, so nothing is destroyed or merged and ChangeCloth
    /// still finds every child.
    /// </summary>
    void Awake() {
        Scene currentScene = SceneManager.GetActiveScene();
        FirstClothes();
        AssignClothes();
        GetClothes();
        if (currentScene.name != "Characters") {
            StartCoroutine(RunFunctions());
        }
    }
    
    /// <summary>
    /// CarOptions(1) puts the object at the origin with zero rotation and unit scale before the
    /// merge. This keeps the bind poses SkinnedMeshCombiner takes from the bones consistent with
    /// that reset pose.
    /// </summary>
    IEnumerator RunFunctions() {
        CarOptions(1);
        OptionsCombineMeshes();
        // Resumes at the end of this frame. By then the deferred Destroy calls have taken effect,
        // and the combiner's Start has added the merged SkinnedMeshRenderer that
        // OptionsReflectionProbe reads.
        yield return new WaitForEndOfFrame();
        OptionsComponents();
        OptionsReflectionProbe();
        // Garage scenes are placed by GarageOptions and other scenes by CarOptions(2); each
        // returns without change in the other's scenes.
        GarageOptions(); 
        CarOptions(2);
    }

    /// <summary>
    /// Advances a category to its next child and saves the choice: the stored index plus one,
    /// wrapping to 0 past the last child. With four children and a stored 3, 4 exceeds 3, so the
    /// first child shows; a stored 3 in a three-child category also wraps to 0. A category with no
    /// children makes GetChild(0) throw.
    /// </summary>
    public void ChangeCloth(string clothCategory) {
        int childCount = transform.Find(mainObject).Find(clothCategory).childCount;
        Transform clothCat = transform.Find(mainObject).Find(clothCategory);
        int getClothIndex = PlayerPrefs.GetInt(clothCategory);

        // Hides every piece in the category first so only the newly chosen one stays visible.
        for (int i = 0; i < childCount; i++) {
            clothCat.GetChild(i).gameObject.SetActive(false);
        }

        getClothIndex = getClothIndex + 1;
        if (getClothIndex > childCount - 1) {
            getClothIndex = 0;
        }
        clothCat.GetChild(getClothIndex).gameObject.SetActive(true);
        PlayerPrefs.SetInt(clothCategory, getClothIndex);
        // The piece name is the category plus the one-based index, e.g. index 1 of "Hats" gives
        // "Hats_2". Passive runs before active, so for "Tops_1" Body_1 is hidden and then
        // Body_Arm_1, which "Tops_2" hides, is shown again.
        OptionsPassiveCloth(clothCategory + "_" + (getClothIndex + 1));
        OptionsActiveCloth(clothCategory + "_" + (getClothIndex + 1));
    }

    /// <summary>
    /// Walks two levels below mainObject and registers each category's children by name.
    /// Dictionary.Add throws ArgumentException if two pieces anywhere share a name, so this must
    /// run only once.
    /// </summary>
    void AssignClothes() {
        Transform characterType = transform.Find(mainObject);
        for (int i = 0; i < characterType.childCount; i++) {
            for (int j = 0; j < characterType.GetChild(i).childCount; j++) {
                GameObject cloth = characterType.GetChild(i).GetChild(j).gameObject;
                clothes.Add(cloth.name, cloth);
            }
        }
    }

    /// <summary>
    /// Shows only the child at each category's saved index, hides the rest, then applies that
    /// piece's clash list. The "Body" category and empty categories are skipped. A saved index that
    /// matches no child leaves the whole category hidden. Unlike ChangeCloth, this does not call
    /// OptionsActiveCloth.
    /// </summary>
    void GetClothes() {
        int categoryCount = transform.Find(mainObject).childCount;
        for (int i = 0; i < categoryCount; i++) {
            Transform clothCategory = transform.Find(mainObject).GetChild(i);
            if (clothCategory.childCount > 0 && clothCategory.name != "Body") {
                for (int j = 0; j < clothCategory.childCount; j++) {
                    if (j != PlayerPrefs.GetInt(clothCategory.name)) {
                        clothCategory.GetChild(j).gameObject.SetActive(false);
                    } else {
                        clothCategory.GetChild(j).gameObject.SetActive(true);
                    }
                }
                // PassiveCloth also resets the saved index of any category whose chosen piece it
                // hides. The outcome is therefore the same whichever order categories are visited
                // in, since a category processed later sees that index and, if no child has it,
                // shows nothing.
                OptionsPassiveCloth(clothCategory.name + "_" + (PlayerPrefs.GetInt(clothCategory.name) + 1));
            }
        }
    }

    /// <summary>
    /// Hides each named piece. The category is the name minus its last two characters, so "Hats_2"
    /// gives "Hats" and "Body_Legs_1" gives "Body_Legs"; this assumes a one-digit suffix.
    /// </summary>
    void PassiveCloth(string[] passiveClothes) {
        for (int i = 0; i < passiveClothes.Length; i++) {
            string category = passiveClothes[i].Remove(passiveClothes[i].Length - 2);
            // Only the category's saved piece clears its saved index; hiding another leaves it.
            if (!category.Contains("Body") && passiveClothes[i] == category + "_" + (PlayerPrefs.GetInt(category) + 1)) {
                // Storing 3 makes GetClothes show nothing for that category when it has at most
                // three children, and in that case ChangeCloth's next step wraps to its first
                // piece.
                PlayerPrefs.SetInt(category, 3);
            }
            // Throws KeyNotFoundException if the name is not a piece registered by AssignClothes.
            clothes[passiveClothes[i]].SetActive(false);
        }
    }

    void ActiveCloth(string[] activeClothes) {
        for (int i = 0; i < activeClothes.Length; i++) {
            clothes[activeClothes[i]].SetActive(true);
        }
    }

    /// <summary>
    /// Maps a selected piece to the pieces it cannot be shown with, e.g. a hat hiding hairs or
    /// masks, or shoes hiding the bare-feet body part. Names that have no case, such as "Hats_4",
    /// fall to the default and hide nothing.
    /// </summary>
    void OptionsPassiveCloth(string selectedCloth) {
        switch (selectedCloth) {
            // Body pieces listed in these tables never change a saved index, because PassiveCloth
            // skips the reset for any category containing "Body".
            case "Bottoms_1":
                string[] passiveClothes1 = {
                    "Body_Legs_1",
                };
                PassiveCloth(passiveClothes1);
                break;
            case "Bottoms_2":
                string[] passiveClothes2 = {
                    "Body_Legs_1",
                    "Body_Legs_2",
                };
                PassiveCloth(passiveClothes2);
                break;
            case "Bottoms_3":
                string[] passiveClothes3 = {
                    "Body_Legs_1",
                    "Body_Legs_2",
                };
                PassiveCloth(passiveClothes3);
                break;
            case "Masks_1":
                string[] passiveClothes4 = {
                    "Moustaches_1",
                    "Moustaches_2",
                    "Moustaches_3",
                    "Hats_1",
                    "Hats_2",
                    "Hats_3",
                    "Eyewears_1",
                    "Eyewears_2",
                    "Eyewears_3",
                    "Beards_1",
                    "Beards_2",
                    "Beards_3",
                };
                PassiveCloth(passiveClothes4);
                break;
            case "Masks_2":
                string[] passiveClothes5 = {
                    "Moustaches_1",
                    "Moustaches_2",
                    "Moustaches_3",
                    "Beards_1",
                    "Beards_2",
                    "Beards_3",
                    "Hairs_1",
                    "Hairs_2",
                    "Hairs_3",
                };
                PassiveCloth(passiveClothes5);
                break;
            case "Masks_3":
                string[] passiveClothes6 = {
                    "Moustaches_1",
                    "Moustaches_2",
                    "Moustaches_3",
                    "Beards_1",
                    "Beards_2",
                    "Beards_3",
                    "Hats_1",
                };
                PassiveCloth(passiveClothes6);
                break;
            case "Eyewears_1":
                string[] passiveClothes7 = {
                    "Masks_1",
                };
                PassiveCloth(passiveClothes7);
                break;
            case "Eyewears_2":
                string[] passiveClothes8 = {
                    "Masks_1",
                };
                PassiveCloth(passiveClothes8);
                break;
            case "Eyewears_3":
                string[] passiveClothes9 = {
                    "Masks_1",
                };
                PassiveCloth(passiveClothes9);
                break;
            case "Gloves_1":
                string[] passiveClothes10 = {
                    "Body_Hands_1",
                    "Body_Hands_2",
                };
                PassiveCloth(passiveClothes10);
                break;
            case "Gloves_2":
                string[] passiveClothes11 = {
                    "Body_Hands_1",
                };
                PassiveCloth(passiveClothes11);
                break;
            case "Gloves_3":
                string[] passiveClothes12 = {
                    "Body_Hands_1",
                    "Body_Hands_2",
                };
                PassiveCloth(passiveClothes12);
                break;
            case "Hairs_1":
                string[] passiveClothes13 = {
                    "Hats_2",
                    "Hats_3",
                    "Masks_2",
                };
                PassiveCloth(passiveClothes13);
                break;
            case "Hairs_2":
                string[] passiveClothes14 = {
                    "Hats_2",
                    "Hats_3",
                    "Masks_2",
                };
                PassiveCloth(passiveClothes14);
                break;
            case "Hairs_3":
                string[] passiveClothes15 = {
                    "Masks_2",
                };
                PassiveCloth(passiveClothes15);
                break;
            case "Beards_1":
                string[] passiveClothes16 = {
                    "Masks_2",
                    "Masks_3",
                };
                PassiveCloth(passiveClothes16);
                break;
            case "Beards_2":
                string[] passiveClothes17 = {
                    "Masks_2",
                    "Masks_3",
                };
                PassiveCloth(passiveClothes17);
                break;
            case "Beards_3":
                string[] passiveClothes18 = {
                    "Masks_2",
                    "Masks_3",
                };
                PassiveCloth(passiveClothes18);
                break;
            case "Hats_1":
                string[] passiveClothes19 = {
                    "Masks_1",
                    "Hairs_1",
                    "Hairs_2",
                    "Masks_3",
                };
                PassiveCloth(passiveClothes19);
                break;
            case "Hats_2":
                string[] passiveClothes20 = {
                    "Hairs_1",
                    "Hairs_2",
                    "Masks_2",
                };
                PassiveCloth(passiveClothes20);
                break;
            case "Hats_3":
                string[] passiveClothes21 = {
                    "Hairs_1",
                    "Hairs_2",
                    "Masks_1",
                    "Masks_2",
                };
                PassiveCloth(passiveClothes21);
                break;
            case "Shoes_1":
                string[] passiveClothes22 = {
                    "Body_Feets_1",
                };
                PassiveCloth(passiveClothes22);
                break;
            case "Shoes_2":
                string[] passiveClothes23 = {
                    "Body_Feets_1",
                };
                PassiveCloth(passiveClothes23);
                break;
            case "Shoes_3":
                string[] passiveClothes24 = {
                    "Body_Feets_1",
                };
                PassiveCloth(passiveClothes24);
                break;
            case "Tops_1":
                string[] passiveClothes25 = {
                    "Body_1",
                };
                PassiveCloth(passiveClothes25);
                break;
            case "Tops_2":
                string[] passiveClothes26 = {
                    "Body_1",
                    "Body_Arm_1",
                };
                PassiveCloth(passiveClothes26);
                break;
            case "Tops_3":
                string[] passiveClothes27 = {
                    "Body_1",
                };
                PassiveCloth(passiveClothes27);
                break;
            case "Moustaches_1":
                string[] passiveClothes28 = {
                    "Masks_2",
                    "Masks_3",
                };
                PassiveCloth(passiveClothes28);
                break;
            default:
                string[] passiveClothesN = {};
                PassiveCloth(passiveClothesN);
                break;
        }
    }

    /// <summary>
    /// Shows body parts that a chosen top, bottom or glove leaves exposed, undoing hides done by
    /// earlier clash lists; names without a case change nothing. Only ChangeCloth calls it, right
    /// after OptionsPassiveCloth.
    /// </summary>
    void OptionsActiveCloth(string selectedCloth) {
        switch (selectedCloth) {
            case "Tops_1":
                string[] activeClothes1 = {
                    "Body_Arm_1",
                };
                ActiveCloth(activeClothes1);
                break;
            case "Tops_3":
                string[] activeClothes2 = {
                    "Body_Arm_1",
                };
                ActiveCloth(activeClothes2);
                break;
            case "Tops_4":
                string[] activeClothes3 = {
                    "Body_Arm_1", 
                    "Body_1",
                };
                ActiveCloth(activeClothes3);
                break;
            case "Bottoms_1":
                string[] activeClothes4 = {
                "Body_Legs_2",
                };
                ActiveCloth(activeClothes4);
                break;
            case "Gloves_2":
                string[] activeClothes5 = {
                    "Body_Hands_2",
                };
                ActiveCloth(activeClothes5);
                break;
            case "Gloves_4":
                string[] activeClothes6 = {
                    "Body_Hands_2", 
                    "Body_Hands_1",
                };
                ActiveCloth(activeClothes6);
                break;
        default:
                string[] activeClothesN = {};
                ActiveCloth(activeClothesN);
                break;
        }
    }

    /// <summary>
    /// Prepares the merge by keeping only visible pieces, moved directly under mainObject, and
    /// removing other children that lack a SkinnedMeshRenderer. It then adds SkinnedMeshCombiner,
    /// whose Start does the merge. activeSelf checks each piece's own flag, which GetClothes and
    /// ChangeCloth set.
    /// </summary>
    public void OptionsCombineMeshes() {
        GameObject[] childGameObjects = clothes.Values.ToArray();
        for (int i = 0; i < childGameObjects.Length; i++) {
            if (childGameObjects[i].activeSelf) {
                // Moving visible pieces out of their category holders first keeps them alive when
                // the next loop destroys holders that carry no SkinnedMeshRenderer.
                childGameObjects[i].transform.parent = transform.Find(mainObject);
            } else {
                Destroy(childGameObjects[i]);
            }
        }
        for (int i = 0; i < transform.Find(mainObject).childCount; i++) {
            // Destroying a child here also removes everything still under it, including any pieces
            // not moved out above.
            if (!transform.Find(mainObject).GetChild(i).GetComponent<SkinnedMeshRenderer>()) {
                Destroy(transform.Find(mainObject).GetChild(i).gameObject);
            }
        }
        transform.Find(mainObject).gameObject.AddComponent<SkinnedMeshCombiner>();
    }

    /// <summary>
    /// Switches on the controller, Animator and EditorIK after the merge; each is looked up first
    /// so a missing component is skipped.
    /// </summary>
    void OptionsComponents() {
        if (GetComponent<CharacterController>() != null) {
            GetComponent<CharacterController>().enabled = true;
        }
        if (GetComponent<Animator>() != null) {
            GetComponent<Animator>().enabled = true;
        }
        if (GetComponent<EditorIK>() != null) {
            GetComponent<EditorIK>().enabled = true;
        }
    }

    /// <summary>
    /// Parents the probe to mainObject at zero local offset and anchors the merged renderer to it.
    /// GetComponent finds that renderer only after SkinnedMeshCombiner has run, which the yield in
    /// RunFunctions waits for.
    /// </summary>
    void OptionsReflectionProbe()
    {
        reflectionProbe.transform.parent = transform.Find(mainObject);
        reflectionProbe.transform.localPosition = Vector3.zero;
        transform.Find(mainObject).GetComponent<SkinnedMeshRenderer>().probeAnchor = reflectionProbe.transform;
    }

    /// <summary>
    /// Does nothing in the garage and Characters scenes. Run 1 resets world position and rotation
    /// to zero and scale to one ahead of the merge. Run 2 applies the placement fields and, for any
    /// object not named "MainMale_Free", swaps the Animator controller for "MainMaleDriver" loaded
    /// from Resources.
    /// </summary>
    void CarOptions(int runIndex)
    {
        Scene currentScene = SceneManager.GetActiveScene();
        if (currentScene.name == "Garage" || currentScene.name == "Garage2" || currentScene.name == "Characters")
            return;

        if (runIndex == 1) {
            gameObject.transform.position = Vector3.zero;
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.eulerAngles = Vector3.zero;
        }
        if (runIndex == 2)
        {
            // Position is applied relative to the parent, while rotation is set in world space,
            // unlike run 1, which sets the world position.
            gameObject.transform.localPosition = position;
            gameObject.transform.eulerAngles = rotation;
            gameObject.transform.localScale = scale;
            if (transform.name != "MainMale_Free") {
                GetComponent<Animator>().runtimeAnimatorController = Resources.Load("MainMaleDriver") as RuntimeAnimatorController;
            }
        }
    }

    /// <summary>
    /// In the two garage scenes, places the object from the fields and then deactivates it, which
    /// also stops coroutines running on this object.
    /// </summary>
    void GarageOptions()
    {
        Scene currentScene = SceneManager.GetActiveScene();
        if (currentScene.name == "Garage" || currentScene.name == "Garage2")
        {
            gameObject.transform.localPosition = position;
            gameObject.transform.eulerAngles = rotation;
            gameObject.transform.localScale = scale;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Writes starting choices once, guarded by the "FirstClothes" flag. The values are zero-based
    /// child indices read by GetClothes, and 3 is the same value PassiveCloth stores when it clears
    /// a category.
    /// </summary>
    void FirstClothes()
    {
        if (!PlayerPrefsX.GetBool("FirstClothes"))
        {
            PlayerPrefs.SetInt("Beards", 1);
            PlayerPrefs.SetInt("Bottoms", 2);
            PlayerPrefs.SetInt("Eyewears", 1);
            PlayerPrefs.SetInt("Gloves", 1);
            PlayerPrefs.SetInt("Hairs", 0);
            PlayerPrefs.SetInt("Masks", 3);
            PlayerPrefs.SetInt("Moustaches", 1);
            PlayerPrefs.SetInt("Shoes", 1);
            PlayerPrefs.SetInt("Tops", 1);
            PlayerPrefs.SetInt("Hats", 3);
            PlayerPrefsX.SetBool("FirstClothes", true);
        }
    }
}
