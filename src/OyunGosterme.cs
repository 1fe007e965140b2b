/*
 * Builds a panel of other games from a remote XML list. Enabling the object probes the list
 * address, and the next Update after a successful probe parses the list and adds one placeholder
 * per game. It then downloads icons one at a time, adding a real button as each arrives. Each Oyun
 * keeps a game's name, icon address, link and downloaded icon. Closing the panel destroys both
 * kinds of buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;

public class OyunGosterme : MonoBehaviour
{
    public struct Oyun
    {
        public string Name;
        public string IconAdres;
        public string OyunAdres;
        public Texture2D IconResim;
    }
    public Oyun[] Oyunlar;
    int OyunSayisi;
    public GameObject butonPrefab;
    public GameObject loadingPrefab;
    bool isInternet;
    public GameObject gamesPanel;
    public GameObject NoInternet_Text;
    public Transform OyunlarimPanel;
    public Transform LoadingButtonsPanel;
    private void OnEnable()
    {
        StartCoroutine(internetCheck());
    }
    void Update()
    {
        if (isInternet)
        {
            // isInternet is cleared before the pass, so each successful probe builds the list only
            // once, and a list that cannot be read is not fetched again every frame.
            isInternet = false;
            XmlData();
            LoadButonKlonlama();
            StartCoroutine(ResimYukleme());
        }
    }
 
    IEnumerator ResimYukleme()
    {
        for (int i = 0; i < OyunSayisi; i++)
        {
            // Each download waits for the one before, so buttons appear in list order.
            WWW iconLink = new WWW(Oyunlar[i].IconAdres);
            yield return iconLink;
            Oyunlar[i].IconResim = iconLink.texture;
            ButonKlonlama(i);
        }
    }
    void XmlData()
    {
        XmlDocument document = new XmlDocument();
        // With XmlResolver null, external resources the document refers to are not fetched.
        document.XmlResolver = null;
        document.Load("http://www.ixvotra.example/Oyunlar.xml");
        XmlNodeList OyunList = document.SelectNodes("/Oyunlar/Oyun");
        Oyunlar = new Oyun[OyunList.Count];
        for (int i = 0; i < OyunList.Count; i++)
        {
            XmlNode OyunNode = OyunList[i];
            XmlNodeList OyunNodeList = OyunNode.ChildNodes;
            OyunSayisi = OyunList.Count;                        
            Oyun newOyun = new Oyun();
            // Each Oyun node needs an isim attribute and at least two child nodes: the first is
            // the icon address, the second the game link.
            newOyun.Name = OyunNode.Attributes["isim"].InnerText;
            newOyun.IconAdres = OyunNodeList[0].InnerText;
            newOyun.OyunAdres = OyunNodeList[1].InnerText;

            Oyunlar[i] = newOyun;
        }
    }
    void ButonKlonlama(int i)
    {
        GameObject obje = Instantiate(butonPrefab, OyunlarimPanel);
        // Only an absolute http or https link reaches the button; otherwise its URL stays as the
        // prefab holds it.
        if (IsWebAddress(Oyunlar[i].OyunAdres))
        {
            obje.GetComponent<gameButton>().URL = Oyunlar[i].OyunAdres;
        }
        obje.GetComponent<RectTransform>().localScale = Vector3.one;
        Texture2D icon = Oyunlar[i].IconResim;
        Rect rect = new Rect(0, 0, icon.width, icon.height);
        // The sprite spans the whole downloaded texture with a centred pivot.
        Sprite sprite = Sprite.Create(icon, rect, new Vector2(0.5f, 0.5f));
        obje.GetComponent<Image>().sprite = sprite;
    }
    private static bool IsWebAddress(string address)
    {
        System.Uri uri;
        return System.Uri.TryCreate(address, System.UriKind.Absolute, out uri)
            && (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps);
    }
    void LoadButonKlonlama()
    {
        // Placeholders are not tied to individual buttons; one is made per game before any icon
        // loads.
        for (int i = 0; i < OyunSayisi; i++)
        {
            GameObject obje = Instantiate(loadingPrefab, LoadingButtonsPanel);
            obje.GetComponent<RectTransform>().localScale = Vector3.one;
        }
    }
    IEnumerator internetCheck()
    {
        NoInternet_Text.SetActive(false);
        WWW www = new WWW("http://www.ixvotra.example/Oyunlar.xml");
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            NoInternet_Text.SetActive(true);
            isInternet = false;
            Debug.LogError("No Internet!!");
        }
        else
        {
            isInternet = true;
        }
    }
    public void GamesPanel(bool AcKapa)
    {
        if (!AcKapa)
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed while these
            // loops run.
            for (int i = 0; i < OyunlarimPanel.childCount; i++)
            {
                Destroy(OyunlarimPanel.GetChild(i).gameObject);
            }
            for (int i = 0; i < LoadingButtonsPanel.childCount; i++)
            {
                Destroy(LoadingButtonsPanel.GetChild(i).gameObject);
            }
        }
        gamesPanel.SetActive(AcKapa);
    }
}
