using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Ads = ReklamSikligiAyarlama;

/// <summary>
/// Ads and the other games panel. The list's fixed address is reached through the
/// list server's stand-in, set as this process's proxy while a test runs.
/// </summary>
public class AdsAndGamesPanelTests : GarageScene, IDisposable
{
    const string Site = "http://www.ixvotra.example/";
    /// <summary>
    /// Captured when the field is initialised, before the constructor replaces the default, so
    /// Dispose can restore the process-wide proxy for later tests.
    /// </summary>
    readonly IWebProxy savedProxy = HttpClient.DefaultProxy;
    readonly string folder;
    readonly GameListServer server;

    public AdsAndGamesPanelTests()
    {
        folder = Directory.CreateDirectory(Path.Combine(DataPath, "site")).FullName;
        server = new GameListServer(folder);
        // HttpClient instances that use the default proxy now send their requests, including those
        // to Site, to the local server, which answers from folder.
        HttpClient.DefaultProxy = new WebProxy(server.Address);
    }

    void IDisposable.Dispose()
    {
        HttpClient.DefaultProxy = savedProxy;
        server.Dispose();
        // The inherited Dispose resets the host and deletes the data folder, so it runs after the
        // server that reads from that folder is closed.
        Dispose();
    }

    /// <summary>
    /// Counts matching log lines, so an ad shown twice counts as 2 while Logged only says it
    /// appeared.
    /// </summary>
    static int Count(string text) => Host.Log.Count(l => l.Contains(text));
    static Settings Ids() => new Settings { BannerID = "banner-id", InterstitialID = "inter-id", VideoID = "video-id" };
    /// <summary>
    /// The icon address is Site plus the file name, so the proxied server returns the PNG written
    /// by Icon.
    /// </summary>
    static string Game(string name, string icon, string url, int level) =>
        $"<Oyun isim=\"{name}\"><Icon>{Site}{icon}</Icon><Url>{url}</Url><Level>{level}</Level></Oyun>";
    void List(params string[] games) => File.WriteAllText(Path.Combine(folder, "Oyunlar.xml"), "<Oyunlar>" + string.Concat(games) + "</Oyunlar>");

    /// <summary>
    /// The widths differ and pixel (0,0) gets a colour, so the assertions can tell each downloaded
    /// icon apart.
    /// </summary>
    void Icon(string file, int width, Color color)
    {
        var icon = new Texture2D(width, 2);
        icon.SetPixel(0, 0, color);
        File.WriteAllBytes(Path.Combine(folder, file), icon.EncodeToPNG());
    }

    [Fact]
    public void BannerShowsPastScene3WhileOnAndInterstitialsFollowTheStageAndGarageLimits()
    {
        Ads.BannerOnOff = true;
        Ads.GarageAdLimitTime = 45;
        Ads.StagesAdLimitTime = 150;
        // The ads live on the music object, which lasts across scene loads.
        GameObject music = Make("Music");
        // The object stays inactive while both components are added, so settings is set before
        // Admob_Ads starts and the init line can carry the ids.
        music.SetActive(false);
        music.AddComponent<MainMusic>();
        music.AddComponent<Admob_Ads>().settings = Ids();
        music.SetActive(true);
        Assert.True(Logged("admob initAdmob banner-id inter-id"));

        Add<LevelLoader>("Loader").LoadLevel("City");
        Frames();
        Assert.Equal(1, Count("admob showBannerRelative 2 defaultBanner"));
        // With one-second steps, these 100 frames are 100 of the 150 seconds set for stages, so no
        // interstitial is shown yet; the next 50 reach the limit.
        Frames(100, 1);
        Assert.Equal(0, Count("admob showInterstitial"));
        Frames(50, 1);
        Assert.Equal(1, Count("admob showInterstitial"));

        Add<LevelLoader>("Loader").LoadLevel("Garage");
        Frames();
        Assert.True(Logged("admob removeBanner defaultBanner"));
        // In the garage the 45-second limit applies: after 44 seconds the count is still the one
        // from the stage, and the 45th second makes it 2.
        Frames(44, 1);
        Assert.Equal(1, Count("admob showInterstitial"));
        Frames(1, 1);
        Assert.Equal(2, Count("admob showInterstitial"));

        Ads.BannerOnOff = false;
        Add<LevelLoader>("Loader").LoadLevel("Forest");
        Frames();
        // With the banner switched off, loading Forest adds no new showBannerRelative line, so the
        // count stays at 1.
        Assert.Equal(1, Count("admob showBannerRelative"));
    }

    [Fact]
    public void NamedButtonsShowAnAdByTheLevelAndARewardedVideoGivesAPaintUse()
    {
        Admob_Button.isPaintorPhone = false;
        GameObject go = Make("AdButtons");
        go.SetActive(false);
        var ads = go.AddComponent<Admob_Button>();
        ads.settings = Ids();
        ads.carPaint = Add<PaintCar>("PaintCar");
        ads.carPaint.RemainingPaintText = Add<Text>("RemainingPaint");
        go.SetActive(true);
        Frames();

        // Each row is the ad level, the button's name, and whether pressing it should show an
        // interstitial.
        foreach (var (level, button, shows) in new[] { (1, "Start", false), (1, "Forest", false), (1, "Garage", true),
            (2, "Save", false), (2, "Desert", true), (3, "Start", true), (4, "Save", true) })
        {
            Ads.ReklamSikligi = level;
            int before = Count("admob showInterstitial");
            ads.ShowInterstitial(Add<Button>(button));
            Frames();
            // Level and button are in both tuples, so a failure names the row that broke.
            Assert.Equal((level, button, shows), (level, button, Count("admob showInterstitial") > before));
        }

        ads.ShowRewardedVideo();
        Frames();
        Assert.True(Logged("admob showRewardedVideo"));
        // The rewarded video stores one paint use under RemainingPaintCount and shows it on the
        // text.
        Assert.Equal(1, PlayerPrefs.GetInt("RemainingPaintCount"));
        Assert.Equal("1", ads.carPaint.RemainingPaintText.text);
    }

    [Fact]
    public void TheListEntryNamedAsTheProductSetsTheAdLevel()
    {
        // Each row is the product's level in the list, the garage and stage limits expected for
        // it, and whether banner and video are on.
        foreach (var (level, garage, stages, on) in new[] { (1, 800, 1500, false), (2, 70, 210, true), (4, 18, 35, true) })
        {
            Relaunch();
            Ads.ReklamSikligi = 3;
            // The entries around the product's one have other levels, for example 3 and 4 when the
            // product's level is 1, so only a match by name gives the expected level.
            List(Game("First", "a.png", Site, 3), Game(Application.productName, "b.png", Site, level), Game("Last", "c.png", Site, 5 - level));
            Add<Ads>("AdLevel");
            Frames(2);
            Assert.Equal((level, garage, stages, on, on), (Ads.ReklamSikligi, Ads.GarageAdLimitTime, Ads.StagesAdLimitTime, Ads.BannerOnOff, Ads.VideoOnOff));
        }
    }

    OyunGosterme Panel(int frames = 4)
    {
        GameObject panel = Make("GamesPanel");
        panel.SetActive(false);
        var games = panel.AddComponent<OyunGosterme>();
        games.gamesPanel = panel;
        games.NoInternet_Text = Make("NoInternet_Text", panel.transform);
        games.OyunlarimPanel = Make("OyunlarimPanel", panel.transform).transform;
        games.LoadingButtonsPanel = Make("LoadingButtonsPanel", panel.transform).transform;
        // The prefab's URL is the store address, which a game keeps when its list address is not
        // taken over.
        games.butonPrefab = Prefab("GameButton", typeof(Image), typeof(Button), typeof(gameButton));
        games.butonPrefab.GetComponent<gameButton>().URL = "https://store.example/";
        games.loadingPrefab = Prefab("LoadingButton", typeof(Image));
        // The panel's open button.
        games.GamesPanel(true);
        Frames(frames);
        return games;
    }

    [Fact]
    public void AListThatCannotBeReadIsTriedOnceNotEveryFrame()
    {
        // The product's level is no number, and the other game has no name.
        List(Game(Application.productName, "a.png", Site, 3).Replace(">3<", ">x<"), "<Oyun/>");
        Add<Ads>("AdLevel");
        // No frames run here, because Frames would fail on the exceptions this test expects.
        Panel(0);
        // Host.Step is called directly so the expected exceptions are not treated as failures, and
        // exactly one of each must appear across the ten steps.
        for (int i = 0; i < 10; i++) Host.Step(0.02f);
        Assert.Equal(1, Count("Exception in ReklamSikligiAyarlama.Update"));
        Assert.Equal(1, Count("Exception in OyunGosterme.Update"));
    }

    [Fact]
    public void GamesPanelShowsALoadingButtonPerGameThenIconButtonsWithTheirUrlsAndClosingDestroysThem()
    {
        Icon("a.png", 3, new Color(1, 0, 0));
        Icon("b.png", 5, new Color(0, 0, 1));
        List(Game("A", "a.png", "https://play.example/a", 3), Game("B", "b.png", "market://details?id=b", 3));
        OyunGosterme games = Panel();

        Assert.False(games.NoInternet_Text.activeSelf);
        Assert.Equal(2, games.LoadingButtonsPanel.childCount);
        gameButton[] buttons = games.OyunlarimPanel.Cast<Transform>().Select(t => t.GetComponent<gameButton>()).ToArray();
        // Game B's market: address is not used, so its button keeps the prefab's store address.
        Assert.Equal(new[] { "https://play.example/a", "https://store.example/" }, buttons.Select(b => b.URL));
        Sprite[] icons = buttons.Select(b => b.GetComponent<Image>().sprite).ToArray();
        Assert.Equal(new[] { 3, 5 }, icons.Select(s => s.texture.width));
        Assert.Equal(new[] { new Color(1, 0, 0), new Color(0, 0, 1) }, icons.Select(s => s.texture.GetPixel(0, 0)));

        buttons[0].OpenURL();
        Assert.True(Logged("OpenURL https://play.example/a"));
        Add<OpenBrowser>("Browser").OpenHTML("https://site.example/");
        Assert.True(Logged("OpenURL https://site.example/"));

        games.GamesPanel(false);
        Frames();
        // Closing destroys the children of both panels and deactivates the panel.
        Assert.Equal((0, 0, false), (games.OyunlarimPanel.childCount, games.LoadingButtonsPanel.childCount, games.gamesPanel.activeSelf));
        games.GamesPanel(true);
        Frames(4);
        // Reopening downloads again and rebuilds both kinds of buttons.
        Assert.Equal((2, 2), (games.OyunlarimPanel.childCount, games.LoadingButtonsPanel.childCount));
    }

    [Fact]
    public void OfflineTheAdLevelStaysThreeAndThePanelSaysNoInternet()
    {
        server.Dispose(); // the proxy's port is closed now
        Ads.ReklamSikligi = 3;
        // These values differ from the expected ones, so the assertion shows that the component
        // writes 45, 150 and on when offline.
        Ads.GarageAdLimitTime = Ads.StagesAdLimitTime = 0;
        Ads.BannerOnOff = Ads.VideoOnOff = false;
        Add<Ads>("AdLevel");
        OyunGosterme games = Panel();

        Assert.Equal((3, 45, 150, true, true), (Ads.ReklamSikligi, Ads.GarageAdLimitTime, Ads.StagesAdLimitTime, Ads.BannerOnOff, Ads.VideoOnOff));
        Assert.True(games.NoInternet_Text.activeSelf);
        Assert.True(Logged("Error: No Internet!!"));
        Assert.Equal((0, 0), (games.OyunlarimPanel.childCount, games.LoadingButtonsPanel.childCount));
    }
}
