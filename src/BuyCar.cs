/*
 * Sells cars, pricing each by the name of the first child of HumanController.LookingCloth and
 * keeping the balance and ownership in PlayerPrefs. Buy and TextCarValue both call GetCarValue,
 * which writes the shared activeCarValue field that they then read, so that call must come first.
 * GetMoney seeds a starting balance once and refreshes moneyText, both at start and after each
 * purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyCar : MonoBehaviour
{
    /// <summary>
    /// Price from the most recent GetCarValue call; every lookup overwrites it.
    /// </summary>
    public int activeCarValue;
    public Text moneyText, carValueText;

    // Start is called before the first frame update
    void Start()
    {
        GetMoney();
    }

    public void Buy()
    {
        string carName = HumanController.LookingCloth.transform.GetChild(0).name;
        GetCarValue(carName);

        // The stored balance is read on both sides of the comparison. With the seeded 45000, a
        // 15000 car leaves 30000, while a 50000 car goes to the notification instead.
        if (PlayerPrefs.GetInt("Money") >= activeCarValue)
        {
            PlayerPrefs.SetInt("Money", PlayerPrefs.GetInt("Money") - activeCarValue);
            // Ownership is saved as a bool keyed by the same child name that was used for the
            // price lookup.
            PlayerPrefsX.SetBool(carName, true);
            GetMoney();
        }
        else
            TextNote.TextNotification("Money is not enough.", 1f);
    }

    public void TextCarValue()
    {
        string name = HumanController.LookingCloth.transform.GetChild(0).name;
        GetCarValue(name);
        carValueText.text = "$" + activeCarValue;
    }

    void GetCarValue(string carName)
    {
        switch (carName)
        {
            case "Aventador_withDoor":
                activeCarValue = 50000;
                break;

            case "Sahin_withDoor":
                activeCarValue = 15000;
                break;

            case "Passat_withDoor":
                activeCarValue = 25000;
                break;

            case "Camaro_withDoor":
                activeCarValue = 30000;
                break;

            case "M3-E46_withDoor":
                activeCarValue = 20000;
                break;

            case "Land-Cruiser-200_withDoor":
                activeCarValue = 45000;
                break;

            case "Skyline_withDoor":
                activeCarValue = 40000;
                break;

            case "Scirocco_withDoor":
                activeCarValue = 20000;
                break;

            case "S600_withDoor":
                activeCarValue = 60000;
                break;

            case "Chiron_withDoor":
                activeCarValue = 75000;
                break;

            case "i8_withDoor":
                activeCarValue = 85000;
                break;

            case "Megane-RS_withDoor":
                activeCarValue = 65000;
                break;

            case "Mustang-GT_withDoor":
                activeCarValue = 70000;
                break;

            case "Veyron_withDoor":
                activeCarValue = 80000;
                break;

            case "GranTurismo_withDoor":
                activeCarValue = 90000;
                break;

            // Any name not listed above gives a price of 0.
            default: activeCarValue = 0; break;
        }
    }

    void GetMoney()
    {
        // The StartMoney flag limits seeding to the first run, so later launches keep the saved
        // balance.
        if (!PlayerPrefsX.GetBool("StartMoney"))
        {
            PlayerPrefs.SetInt("Money", 45000); // Start money was added
            PlayerPrefsX.SetBool("StartMoney", true);
        }

        moneyText.text = "$" + PlayerPrefs.GetInt("Money");
    }
}
