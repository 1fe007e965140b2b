/*
 * Handles ads started by buttons: interstitials gated by the pressed button's name and
 * ReklamSikligiAyarlama.ReklamSikligi, and rewarded videos whose reward event calls
 * carPaint.BoyamaHakki. Awake reads the interstitial and video IDs from settings, initializes the
 * plugin with an empty banner ID and subscribes to rewarded video events; OnDestroy unsubscribes.
 * Start preloads one ad of each kind. Each show path loads on demand, waits until the ad is ready,
 * shows it, then reloads after one second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Admob_Button : MonoBehaviour
{
    [HideInInspector]
    public string InterstitialID;

    [HideInInspector]
    public string RewardedVideoID;

    //true ise rengi aktif et,false ise telefon aktif et
    public static bool isPaintorPhone;
	//telefonunuza gelecek test reklamý için Testmod u true yapýn.
    public bool Testmod;

    public PaintCar carPaint;

    public static bool isRewardPaint;

    
	
    private admob.Admob ad;
    public Settings settings;

    private bool Start_But;
    private bool Save_But;
    private bool Enter_But;

    void Awake()
    {
        InterstitialID = settings.InterstitialID;
        RewardedVideoID = settings.VideoID;

        ad = admob.Admob.Instance();
		ad.setTesting(Testmod);
		ad.initAdmob("", InterstitialID);
		ad.rewardedVideoEventHandler += onRewardedVideoEvent;

        //her ad göstermeden inspecter penceresinden Inspecter Button prefab ini seçip 
        //       Settings düðmesine Settingi sürükleyip býrakmalýsýnýz
    }

    void OnDestroy()
    {
		ad.rewardedVideoEventHandler -= onRewardedVideoEvent;
    }

    void Start()
    {
		ad.loadInterstitial();
		ad.loadRewardedVideo(RewardedVideoID);
    }

    /// <summary>
    /// The button's GameObject name decides, through ReklamButonAyari, whether an ad is shown at
    /// all.
    /// </summary>
    public void ShowInterstitial(Button buton)
    {
        if (!ReklamButonAyari(buton.name))
        {
            return;
        }

		if (!ad.isInterstitialReady())
		{
			ad.loadInterstitial();
		}
		StartCoroutine(IE_ShowInterstitial());
    }

    /// <summary>
    /// Returns whether the named button may trigger an interstitial. Level 1 blocks all six known
    /// names. Level 2 blocks Start and Save but allows City, Forest, Desert and SnowyMountains.
    /// Levels 3 and 4 allow all six. Any other level or unknown name falls through to true, so
    /// ReklamSikligi 2 with a button named Garage still shows an ad.
    /// </summary>
    private bool ReklamButonAyari(string butonismi)
    {
        if (ReklamSikligiAyarlama.ReklamSikligi == 1)
        {
            switch (butonismi)
            {
                case "Start":
                    return false;
                case "Save":
                    return false;
                case "City":
                    return false;
                case "Forest":
                    return false;
                case "Desert":
                    return false;
                case "SnowyMountains":
                    return false;
                default:
                    break;
            }
        }

        if (ReklamSikligiAyarlama.ReklamSikligi == 2)
        {
            switch (butonismi)
            {
                case "Start":
                    return false;
                case "Save":
                    return false;
                case "City":
                    return true;
                case "Forest":
                    return true;
                case "Desert":
                    return true;
                case "SnowyMountains":
                    return true;
                default:
                    break;
            }
        }


        if (ReklamSikligiAyarlama.ReklamSikligi == 3 || ReklamSikligiAyarlama.ReklamSikligi == 4)
        {
            switch (butonismi)
            {
                case "Start":
                    return true;
                case "Save":
                    return true;
                case "City":
                    return true;
                case "Forest":
                    return true;
                case "Desert":
                    return true;
                case "SnowyMountains":
                    return true;
                default:
                    break;
            }
        }
			

        return true;
    }

    public void ShowRewardedVideo()
    {
        if (!ad.isRewardedVideoReady())
        {
            ad.loadRewardedVideo(RewardedVideoID);
        }
        StartCoroutine(IE_ShowRewardedVideo());
    }
    

    IEnumerator IE_ShowInterstitial()
    {
        while (!ad.isInterstitialReady())
        {
            yield return null;
        }
        ad.showInterstitial();

        yield return new WaitForSeconds(1f);
        ad.loadInterstitial();
    }

    /// <summary>
    /// isPaintorPhone is cleared just after showing, so the later onRewarded event leads to a paint
    /// reward.
    /// </summary>
    IEnumerator IE_ShowRewardedVideo()
    {
        while (!ad.isRewardedVideoReady())
        {
            yield return null;
        }
		ad.showRewardedVideo();
        isPaintorPhone=false;
        yield return new WaitForSeconds(1f);
        ad.loadRewardedVideo(RewardedVideoID);
    }

    /// <summary>
    /// Logs every rewarded video event but acts only on onRewarded; carPaint must be assigned for
    /// that call.
    /// </summary>
    private void onRewardedVideoEvent(string eventName, string msg)
    {
		Debug.Log("handler onRewardedVideoEvent---" + eventName + "  rewarded: " + msg);
		if(eventName==admob.AdmobEvent.onRewarded)
		{
            if (isPaintorPhone == false)
            {
                carPaint.BoyamaHakki("Arttir");
            }
            
            
		}
    }
}
