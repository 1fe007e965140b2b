/*
 * Lets the player choose a garage scene by button. Every garage but the button named Garage2 loads
 * at once. Garage2 must first be bought for 250000 from the Money pref, and its Garage2 flag then
 * persists. Start removes both lock objects when that flag is already set. Each successful choice
 * stores the garage name and the isSelectedGarage flag, shows Loading and loads the scene named
 * like the button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class GarageSelect : MonoBehaviour
{
    public GameObject Loading, Lock1, Lock2;
    private void Start()
    {
        if (PlayerPrefsX.GetBool("Garage2"))
        {
            Destroy(Lock1);
            Destroy(Lock2);
        }
    }
    public void SelectGarage(Button button)
    {
        if (button.name == "Garage2")
        {
            // Buying needs enough money and no earlier purchase, so an owned Garage2 falls to the
            // else branch and is never charged twice; with 300000 stored, the pref drops to 50000
            // before the scene loads.
            if (PlayerPrefs.GetInt("Money") >= 250000 && !PlayerPrefsX.GetBool("Garage2"))
            {
                PlayerPrefs.SetInt("Money", PlayerPrefs.GetInt("Money") - 250000);
                PlayerPrefsX.SetBool("Garage2", true);
                Destroy(Lock1);
                Destroy(Lock2);
                PlayerPrefs.SetString("SelectedGarageName", button.name);
                PlayerPrefsX.SetBool("isSelectedGarage", true);
                Loading.SetActive(true);
                SceneManager.LoadScene(button.name);
            }
            else
            {
                if (PlayerPrefsX.GetBool("Garage2"))
                {
                    PlayerPrefs.SetString("SelectedGarageName", button.name);
                    PlayerPrefsX.SetBool("isSelectedGarage", true);
                    Loading.SetActive(true);
                    SceneManager.LoadScene(button.name);
                }
                else
                {
                    TextNote.TextNotification("Money is not enough.", 1);
                }
            }
        }
        else
        {
            PlayerPrefs.SetString("SelectedGarageName", button.name);
            PlayerPrefsX.SetBool("isSelectedGarage", true);
            Loading.SetActive(true);
            SceneManager.LoadScene(button.name);
        }
    }
}
