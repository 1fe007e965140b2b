/*
 * Stores ad IDs, a game URL and a notification key as an asset.
 */
using UnityEngine;

[System.Serializable]
public class Settings : ScriptableObject {

    public string BannerID;
    public string InterstitialID;
    public string VideoID;
    public string OyunURL;
    public string OneSignalKey;
}
