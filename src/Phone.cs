using UnityEngine;

/// <summary>
/// The phone of the phone system. Its button opens and closes the phone panel, and isOpenPhone
/// tells other scripts whether it is open.
/// </summary>
public class Phone : MonoBehaviour
{
    public static bool isOpenPhone;
    public GameObject PhonePanel;

    public void OpenClosePhone()
    {
        isOpenPhone = !PhonePanel.activeSelf;
        PhonePanel.SetActive(isOpenPhone);
    }

    // Hidden with the phone system (Enter, a scene change), the phone is no longer open.
    void OnDisable() => isOpenPhone = false;
}
