using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The paint allowance, kept in PlayerPrefs "RemainingPaintCount", and the paint mode: it joins
/// TexturePainter to the looked-at car's body and turns between the player's camera and the camera
/// on the car.
/// </summary>
public class PaintCar : MonoBehaviour
{
    // The body texture as last saved; leaving the paint mode puts it back on the body.
    public static Texture2D originalTex;
    public TexturePainter texturePainter;
    public GameObject PlayerCamera, CarCamera;
    public Text RemainingPaintText;

    /// <summary>
    /// "Arttir" adds one use, "Azalt" spends one and returns false when none is left, and
    /// "Guncelle" only shows the count.
    /// </summary>
    public bool BoyamaHakki(string action)
    {
        int count = PlayerPrefs.GetInt("RemainingPaintCount");
        bool enough = true;
        switch (action)
        {
            case "Arttir":
                count++;
                break;
            case "Azalt":
                if (count > 0)
                    count--;
                else
                    enough = false;
                break;
        }
        PlayerPrefs.SetInt("RemainingPaintCount", count);
        RemainingPaintText.text = count.ToString();
        return enough;
    }

    /// <summary>
    /// The texture is named as Menu.GetBodyTexture flags it, "model_Texture", so a save marks it.
    /// </summary>
    public void EnterPaintingCar(Material bodyMaterial, GameObject body)
    {
        originalTex = bodyMaterial.mainTexture as Texture2D;
        originalTex.name = body.transform.parent.name + "_Texture";
        texturePainter.baseMaterial = bodyMaterial;
        TexturePainter.isPainting = true;
        ChangeCamera(false, body.transform.parent.gameObject);
    }

    public void ExitPaintingCar(Material bodyMaterial, GameObject body)
    {
        texturePainter.AllRemoveBrushes();
        // The last baked texture is let go with the paint mode.
        if (bodyMaterial.mainTexture != originalTex)
            Destroy(bodyMaterial.mainTexture);
        bodyMaterial.mainTexture = originalTex;
        TexturePainter.isPainting = false;
        ChangeCamera(true, body.transform.parent.gameObject);
    }

    public void ChangeCamera(bool toPlayer, GameObject car)
    {
        PlayerCamera.SetActive(toPlayer);
        CarCamera.SetActive(!toPlayer);
        CarCamera.transform.LookAt(car.transform.position);
    }
}
