/*
 * Paints the car body by stamping sprite objects at the touched UV point and baking them into the
 * body material's texture. Update passes a single touch that is not over UI to Paint. After a
 * mouse-down on the car, Paint calls DoAction once for a tap and then every frame once the touch
 * outlasts maxOneClickTime. DoAction raycasts through HitTestUVPosition and places a stamp under
 * brushContainer. Each stroke pushes start and end indices into silmeAraligi, which
 * RemoveLastBrushes pops in pairs to undo. After MAX_BRUSH_COUNT calls, LoadTexture copies
 * canvasTexture into a new texture and destroys the stamps.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using uCPf;
using UnityEngine.EventSystems;

public enum Painter_BrushMode { PAINT, DECAL }

public class TexturePainter : MonoBehaviour
{
    #region Variables
    public GameObject brushCursor;
    public GameObject brushContainer;
    public Camera sceneCamera;
    public Camera canvasCam;
    public Sprite cursorPaint, cursorDecal;
    public RenderTexture canvasTexture;
    public Material baseMaterial;
    /// <summary>
    /// Static, so every painter shares the mode; DoAction reads it per stamp to pick the prefab and
    /// whether FollowBrush runs.
    /// </summary>
    public static Painter_BrushMode mode = Painter_BrushMode.PAINT; // 0 = paint, 1 = decal
    private float brushSize = 1f;
    private float brushRotation = 0;
    private Color brushColor;
    private int brushCounter = 0;
    private bool saving = false;
    /// <summary>
    /// Static gate set outside this class: while false, DoAction still counts toward
    /// MAX_BRUSH_COUNT but makes no stamp.
    /// </summary>
    public static bool isPainting = false;

    public static bool isUseableCameraOrbit = true;
    /// <summary>
    /// Counts DoAction calls, not stamps: brushCounter rises even when the raycast misses.
    /// </summary>
    int MAX_BRUSH_COUNT = 750; //performance sebebiyle 800den fazla yapma

    public static bool isDoAction = false; //Ekran için click algılayıcı mod açıldı mı?
    private float oneClickTime = 0;//Basta 0 olarak set edilir, timer'dan sonrasında MaxOneClickTime'de sabitlenir
    private bool oneClickBrush = true;//Ekran click algılayıcı timer'ın aktifleşmesi için

    public float maxOneClickTime = .3f;//OneClick algılayma değeri

    public int brushSayisi = 0; //Yapılan Paint/Brush sayısı

    /// <summary>
    /// Stroke boundaries in pairs: the next stamp index at mouse-down, then the last stamp index at
    /// mouse-up.
    /// </summary>
    public List<int> silmeAraligi = new List<int>();//GeriAl butonu için 
    public List<GameObject> brushList = new List<GameObject>();

    public GameObject brushEntity, decalEntity;  //Aynı Brush/Decal prefablerini kullanmamak için

    public ColorPicker colorPicker;
    #endregion

    private void Update()
    {
        brushColor = colorPicker.hsv;

        

        if (Input.touchCount == 1 && !EventSystem.current.IsPointerOverGameObject(0))
        {
            // Paint runs before UpdateBrushCursor, so the frame that sets isDoAction makes no
            // stamp; stamping starts next frame.
            Paint();
            UpdateBrushCursor();
        }

    }

    #region DoAction
    private void DoAction() // burada boya oluşturuluyor
    {
        // While a bake is pending, calls return without advancing brushCounter.
        if (saving) return;

        Vector3 uvWorldPosition = Vector3.zero;
        
        if (HitTestUVPosition(ref uvWorldPosition) && isPainting)
        {
            GameObject brushObj;
            if (mode == Painter_BrushMode.PAINT)
            {
                brushObj = Instantiate(Resources.Load("TexturePainter/EntityPrefabs/BrushEntity")) as GameObject;
                brushObj.GetComponent<SpriteRenderer>().color = brushColor;
                brushSayisi++;
                brushList.Add(brushObj);
            }
            else
            {
                brushObj = Instantiate(Resources.Load("TexturePainter/EntityPrefabs/DecalEntity")) as GameObject;
                brushSayisi++;
                brushList.Add(brushObj);
            }

            brushColor.a = brushSize * 2;

            brushObj.transform.parent = brushContainer.transform;
            // Local position under brushContainer; UpdateBrushCursor adds the container's world
            // position so the cursor lines up.
            brushObj.transform.localPosition = uvWorldPosition;
            brushObj.transform.localScale = Vector3.one * brushSize;
            brushObj.transform.rotation = Quaternion.Euler(0, 0, brushRotation);

            // FollowBrush may then replace the rotation just taken from brushRotation.
            if(mode == Painter_BrushMode.PAINT)
                FollowBrush();
        }

        brushCounter++; //Max sayıya ulaşınca texture apply eder
        RemoveBrushesMouseUp();

        // The 750th call hides the cursor, blocks DoAction via saving and schedules the bake 0.1 s
        // later.
        if (brushCounter >= MAX_BRUSH_COUNT)
        {
            brushCursor.SetActive(false);
            saving = true;
            Invoke("LoadTexture", .1f);
        }
    }

    private void UpdateBrushCursor()
    {
        Vector3 uvWorldPosition = Vector3.zero;  
        if (HitTestUVPosition(ref uvWorldPosition) && saving == false)
        {
            brushCursor.SetActive(true);
            brushCursor.transform.position = uvWorldPosition + brushContainer.transform.position;
            // A stroke can start only from a mouse-down that hit the car, since this runs after a
            // successful hit test.
            RemoveBrushesMouseDown();
        }
        else
        {
            brushCursor.SetActive(false);
        }
    }

    private bool HitTestUVPosition(ref Vector3 uvWorldPosition)
    {
        RaycastHit hit;
        var cursorPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f);
        var cursorRay = sceneCamera.ScreenPointToRay(cursorPos);
        if (Physics.Raycast(cursorRay, out hit, 200))
        {
            MeshCollider meshCollider = hit.collider as MeshCollider;
            // textureCoord is only valid on a MeshCollider with a mesh, and only
            // HumanController.carBody_Obj counts.
            if (meshCollider == null || meshCollider.sharedMesh == null || hit.transform.gameObject != HumanController.carBody_Obj)
                return false;

            Vector2 pixelUV = new Vector2(hit.textureCoord.x, hit.textureCoord.y);
            // With orthographicSize 0.5, UV (0.5, 0.5) maps to (0, 0) and the 0..1 square to
            // -0.5..0.5.
            uvWorldPosition.x = pixelUV.x - canvasCam.orthographicSize;//To center the UV on X
            uvWorldPosition.y = pixelUV.y - canvasCam.orthographicSize;//To center the UV on Y
            uvWorldPosition.z = 0.0f;
            return true;
        }
        else
        {
            return false;
        }
    }
    #endregion

    #region TextureLoad
    /// <summary>
    /// RGB24 drops the canvas alpha; the previous baked texture is destroyed, the car's own one
    /// kept. Baked stamps leave the undo lists, and a stroke still going on starts again at 0.
    /// </summary>
    public void LoadTexture() //Brushlar biterken ve GeriAl yapılırken bu fonksiyon çalışır. Her Brush/Decal eklendiğinde bu fonksiyondan geçer, apply yapar
    {
        brushCounter = 0;
        // ReadPixels reads from the active RenderTexture, so canvasTexture must be made active
        // first.
        RenderTexture.active = canvasTexture;
		Texture2D tex = new Texture2D(canvasTexture.width, canvasTexture.height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, canvasTexture.width, canvasTexture.height), 0, 0);
        tex.Apply();

        RenderTexture.active = null;
        if (baseMaterial.mainTexture != PaintCar.originalTex)
            Destroy(baseMaterial.mainTexture);
        baseMaterial.mainTexture = tex;

        foreach (Transform child in brushContainer.transform)
        {
            Destroy(child.gameObject);
        }
        brushSayisi = 0;
        brushList.Clear();
        silmeAraligi.Clear();
        if (isDoAction)
            silmeAraligi.Add(0);

        // saving stays true until ShowCursor runs 0.1 s later, so DoAction drops input in that
        // gap.
        Invoke("ShowCursor", .1f);
    }

    private void ShowCursor()
    {
        saving = false;
    }
    #endregion

    #region silmealgılayıcı

    void RemoveBrushesMouseDown() 
    {
        if(Input.GetMouseButtonDown(0))
        {
            isDoAction = true;
            silmeAraligi.Add(brushSayisi);
            isUseableCameraOrbit = false;
        }
    }
    void RemoveBrushesMouseUp()
    {
        if (Input.GetMouseButtonUp(0) && isDoAction)
        {
            oneClickBrush = true;
            oneClickTime = 0;
            isDoAction = false;
            // A tap that made no stamp at count n stores n then n-1.
            silmeAraligi.Add(brushSayisi - 1);
            isUseableCameraOrbit = true;
        }
    }   
    #endregion
    void FollowBrush() // broken arrow animation gibi follow eder brush
    {
        // The first stamp of a stroke is made while oneClickBrush is still true, so it never aims
        // at the previous stroke's last stamp.
        if (brushList.Count < 2 || oneClickBrush)
            return;
        Vector3 dif = brushList[brushList.Count - 2].transform.position - brushList[brushList.Count - 1].transform.position; // listede her bir öncekine bakar
        // Previous stamp at (0, 1) and newest at (1, 1) give dif (-1, 0), so the newest turns to
        // 180 degrees, facing the previous one.
        float angle = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;
        brushList[brushList.Count - 1].transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    void Paint() //Bu fonskiyon Update()içinde Input sistemini oluşturduk - Daha sonra DoAction() çağırdık
    {
        if (!isDoAction)
            return;

        oneClickTime += Time.deltaTime;
        
        // A short tap stamps once; a frame where oneClickTime exactly equals maxOneClickTime
        // stamps nothing.
        if (oneClickTime < maxOneClickTime && oneClickBrush)
        {
            DoAction();
            oneClickBrush = false;
        }
        else if(oneClickTime > maxOneClickTime)
        {
            DoAction();
        }
        RemoveBrushesMouseUp(); //Ekranı bıraktığı zaman yapan fonksiyon
    }

   
    #region brushfonksiyonları
    public void ChangeBrush(bool isDecal, Sprite sprite)
    {
        if (!isDecal)
        {
            brushEntity.GetComponent<SpriteRenderer>().sprite = sprite;
        }
        else
        {
            decalEntity.GetComponent<SpriteRenderer>().sprite = sprite;
            brushCursor.GetComponent<SpriteRenderer>().sprite = sprite;
        }
    }

    public void RemoveLastBrushes()
    {
        if (brushSayisi < 1)
            return;

        // The last marker is the stroke's end index and the one before it its start, whatever the
        // names say.
        int baslangic = silmeAraligi[silmeAraligi.Count - 1];//Listedeki işlemin başlangıcı
        int bitis = silmeAraligi[silmeAraligi.Count - 2];//Listedeki işlemin bitişi


        // Markers [0, 4, 5, 7] remove stamps 7, 6, 5, set brushSayisi to 5 and leave [0, 4]; a
        // stampless tap [n, n-1] runs no iteration.
        for(int i = baslangic; i >= bitis; i--)
        {
            Destroy(brushList[i].gameObject);
            brushList.RemoveAt(i);
        }

        brushSayisi = silmeAraligi[silmeAraligi.Count - 2];
        silmeAraligi.RemoveAt(silmeAraligi.Count - 1);
        silmeAraligi.RemoveAt(silmeAraligi.Count - 1);
    }


    public void SetBrushMode(Painter_BrushMode brushMode) 
    {
        mode = brushMode;
        brushCursor.GetComponent<SpriteRenderer>().sprite = brushMode == Painter_BrushMode.PAINT ? cursorPaint : cursorDecal;
    }

    public void FlipXBrush(Toggle Flip)
    {
        // Flips reach only the decal prefab and the cursor, never paint stamps.
        decalEntity.GetComponent<SpriteRenderer>().flipX = Flip.isOn ? true : false;
        brushCursor.GetComponent<SpriteRenderer>().flipX = Flip.isOn ? true : false;
    }
    public void FlipYBrush(Toggle Flip)
    {
        decalEntity.GetComponent<SpriteRenderer>().flipY = Flip.isOn ? true : false;
        brushCursor.GetComponent<SpriteRenderer>().flipY = Flip.isOn ? true : false;
    }
    #endregion

    #region BrushSize-Rotation

    public void SetBrushSize(Slider slider) // BrushSize/gizlidekiBrushyinerutated
    {
        brushSize = slider.value;
        brushCursor.transform.localScale = Vector3.one * brushSize;
    }
    public void SetBrushRotation(Slider slider) // BrushSize/gizlidekiBrushyinerutated
    {
        // Slider value times 90 degrees: 0.5 gives 45.
        brushRotation = slider.value * 90;
        brushCursor.transform.rotation = Quaternion.Euler(0, 0, brushRotation);
    }
    #endregion

    public void LoadLastSavedTexture()
    {
        // Same path SaveTextureToFile writes; File.ReadAllBytes throws if the file is absent, and
        // LoadImage overwrites PaintCar.originalTex.
        ImageConversion.LoadImage(PaintCar.originalTex, File.ReadAllBytes(Application.persistentDataPath + "/" + HumanController.LookingCloth.transform.GetChild(0).name + "_Texture" + ".png"));
    }
    public void SaveTexture()
    {
        // Bakes first so baseMaterial.mainTexture holds the current stamps as a Texture2D before
        // encoding.
        LoadTexture();
        StartCoroutine(SaveTextureToFile(baseMaterial.mainTexture as Texture2D));
    }

    public void AllRemoveBrushes() 
    {
        // Destroys only stamps tracked in brushList; brushCounter is left as it is.
        for (int i = 0; i < brushList.Count; i++)
        {
            Destroy(brushList[i].gameObject);
        }
        brushSayisi = 0;
        brushList.Clear();
        silmeAraligi.Clear();
    }
    IEnumerator SaveTextureToFile(Texture2D savedTexture)
    {
        brushCounter = 0;

        // PaintCar.originalTex receives the painted pixels as well as the file.
        ImageConversion.LoadImage(PaintCar.originalTex, savedTexture.EncodeToPNG());
        var fullPath = Application.persistentDataPath + "/" + HumanController.LookingCloth.transform.GetChild(0).name + "_Texture" + ".png";
        PlayerPrefsX.SetBool(PaintCar.originalTex.name, true);
        File.WriteAllBytes(fullPath, savedTexture.EncodeToPNG());
        // All work runs synchronously in the coroutine's first step, before this yield.
        yield return null;
    }
}
