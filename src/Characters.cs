using UnityEngine;

public class Characters : MonoBehaviour
{
    public GameObject human;
    //Bu fonksiyon karakter seçilince o karakteri Menu'deki oyuncu objesi olarak atar.
    //Bu o karakterin taglenmesini ve aktif edilmesini sağlar.
    public void SetTag()
    {
        Menu.Player_Obj = human;
        human.tag = "Player";
        human.SetActive(true);
    }
    //Bu fonksiyon her karakterde çağırılan bool değerini true yapar.
    public void AllHumanJump()
    {
        // This flag is static and shared by every HumanController; each grounded one jumps for it.
        HumanController.JumpBool = true;
    }
}
