/*
 * Sets global ad settings from the frequency level ReklamSikligi. Awake applies the current level
 * (3 unless changed) at once, and after a successful probe of the remote list the next Update
 * reads this game's level and applies it again. Level 1 turns banner and video ads off with the
 * longest limit times; levels 2 to 4 turn both on, each higher level shortening both times. Any
 * other value leaves every setting unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
public class ReklamSikligiAyarlama : MonoBehaviour
{
    /// <summary>
    /// These defaults equal what ReklamZamanAyari sets for level 3, so the values agree before
    /// Awake runs.
    /// </summary>
    public static int ReklamSikligi = 3;
    public static int GarageAdLimitTime = 45;
    public static int StagesAdLimitTime = 150;

    public static bool BannerOnOff = true;
    public static bool VideoOnOff = true;
    bool isInternet;
    void Awake()
    {
        StartCoroutine(internetCheck());
        ReklamZamanAyari();
        BannerReklamAyari();
        VideoReklamAyari();
    }
    void Update()
    {
        if (isInternet)
        {
            isInternet = false;
            XmlLoad();
            ReklamZamanAyari();
            BannerReklamAyari();
            VideoReklamAyari();
        }
    }
    IEnumerator internetCheck()
    {
        WWW www = new WWW("http://www.ixvotra.example/Oyunlar.xml");
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            // Only the level is reset on this path; the times and switches derived from it are not
            // recomputed here.
            ReklamSikligi = 3;
            isInternet = false;
        }
        else
        {
            isInternet = true;
        }
    }
    void XmlLoad()
    {
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        document.Load("http://www.ixvotra.example/Oyunlar.xml");
        XmlNodeList OyunList = document.SelectNodes("/Oyunlar/Oyun");
        for (int i = 0; i < OyunList.Count; i++)
        {
            XmlNode OyunNode = OyunList[i];
            // The entry whose isim equals Application.productName supplies its third child node as
            // the level, and int.Parse throws on text that is not a number; with no matching entry
            // the level stays as it was.
            if (OyunNode.Attributes["isim"].InnerText == Application.productName)
            {
                XmlNodeList OyunNodeList = OyunNode.ChildNodes;
                ReklamSikligi = int.Parse(OyunNodeList[2].InnerText);
            }
        }
    }
    void ReklamZamanAyari()
    {
        if (ReklamSikligi == 1)
        {
            GarageAdLimitTime = 800;
            StagesAdLimitTime = 1500;
        }
        else if (ReklamSikligi == 2)
        {
            GarageAdLimitTime = 70;
            StagesAdLimitTime = 210;
        }
        else if (ReklamSikligi == 3)
        {
            GarageAdLimitTime = 45;
            StagesAdLimitTime = 150;
        }
        else if (ReklamSikligi == 4)
        {
            GarageAdLimitTime = 18;
            StagesAdLimitTime = 35;
        }
    }
    void BannerReklamAyari()
    {
        if (ReklamSikligi == 1)
        {
            BannerOnOff = false;
        }
        else if (ReklamSikligi == 2 || ReklamSikligi == 3 || ReklamSikligi == 4)
        {
            BannerOnOff = true;
        }
    }
    void VideoReklamAyari()
    {
        if (ReklamSikligi == 1)
        {
            VideoOnOff = false;
        }
        else if (ReklamSikligi == 2 || ReklamSikligi == 3 || ReklamSikligi == 4)
        {
            VideoOnOff = true;
        }
    }

}
