using UnityEngine;
using UnityEngine.SceneManagement;

public class CharacterMenu : MonoBehaviour
{
    public static bool isComeOtherScene;

    //Garage sahnesinde bir kere kullanılmıştır. Karakter seçimi yaptıktan sonra ki tüm açılışlarda
    //tekrar karakter seçim ekranı gelmemisi için kullanılmıştır.
    private void Awake()
    {
        // Once a character has been chosen, later launches skip this screen and go straight to the
        // saved garage, or to GarageMenu while none is saved, unless isComeOtherScene is set.
        if (PlayerPrefsX.GetBool("CharacterSelected") && !isComeOtherScene)
        {
            SelectChar();
        }
    }
    //Karakter seçince, seçtiği garajda ki carspawna gider.
    public void SelectChar()
    {
        PlayerPrefsX.SetBool("CharacterSelected", true);
        // Without a saved garage choice the player is sent to GarageMenu first.
        if (!PlayerPrefsX.GetBool("isSelectedGarage"))
        {
            SceneManager.LoadScene("GarageMenu");
        }
        else
        {
            SceneManager.LoadScene(PlayerPrefs.GetString("SelectedGarageName"));
        }
    }

    public static bool changeable = true;
}
