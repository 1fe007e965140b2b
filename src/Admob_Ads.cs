/*
 * Drives AdMob banner and timed interstitial ads. Awake copies the ad IDs from settings and
 * initializes the plugin. Each scene load shows or removes the top banner. Update adds frame time
 * to TimeCounter until the current limit is reached, then shows an interstitial. The inGarage flag
 * picks which of two ReklamSikligiAyarlama limits applies.
 */
using UnityEngine;
using System.Collections;

public class Admob_Ads : MonoBehaviour
{
	//telefonunuza gelecek test reklamý için Testmod u true yapýn.
    [HideInInspector]
    public string BannerID;

    [HideInInspector]
    public string InstertitialID;

    public bool Testmod;
    public float TimeCounter;

    public Settings settings;

    private admob.Admob ad;
    private bool inGarage = true;

    /// <summary>
    /// settings must be assigned before Awake, since both IDs are read from it before the plugin is
    /// initialized.
    /// </summary>
    void Awake()
    {
        BannerID = settings.BannerID;
        InstertitialID = settings.InterstitialID;

		ad = admob.Admob.Instance();
		ad.setTesting(Testmod);
		ad.initAdmob(BannerID, InstertitialID);
    }

    // Use this for initialization
    void Start()
    {
		inGarage = true;
		ad.loadInterstitial();
        
    }

    void OnLevelWasLoaded(int level)
    {
        //garage ekrýnda banner gizlensin
		if (level != 1 &&level!=0 && level!=2 && level!=3)
		{
			inGarage = false;
            
		    if(ReklamSikligiAyarlama.BannerOnOff==true)
            ad.showBannerRelative(admob.AdSize.SmartBanner, admob.AdPosition.TOP_CENTER, 0, "defaultBanner");
            

		}
		else
		{
            inGarage = true;
		    ad.removeBanner("defaultBanner");
            
		}
    }


    // Update is called once per frame
    void Update()
    {
        TimeInterstitial();
    }

    public void TimeInterstitial()
    {
        TimeCounter += Time.deltaTime;

        if (inGarage)
        {
            if (TimeCounter >= ReklamSikligiAyarlama.GarageAdLimitTime)
            {
                // Resetting before showing starts the next interval, so with GarageAdLimitTime at
                // 60 an ad is requested about every 60 seconds.
                TimeCounter = 0;
                ShowInterstitial();
            }
        }
        else
        {
            if (TimeCounter >= ReklamSikligiAyarlama.StagesAdLimitTime)
            {
                TimeCounter = 0;
                ShowInterstitial();
            }
        }
    }

    public void ShowInterstitial()
    {
		if (!ad.isInterstitialReady())
		{
			ad.loadInterstitial();
		}
		StartCoroutine(IE_ShowInterstitial());
    }

    public void OnOffBannerAD(bool isOn)
    {
        if (isOn == false)
        {
            ad.removeBanner("defaultBanner");
        }
        else
        {
            if(ReklamSikligiAyarlama.BannerOnOff==true)
            ad.showBannerRelative(admob.AdSize.SmartBanner, admob.AdPosition.TOP_CENTER, 0, "defaultBanner");
        }
    }

    /// <summary>
    /// Polls every frame until an interstitial is ready, shows it, then after one second loads the
    /// next one so a later call can find it ready.
    /// </summary>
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

}
