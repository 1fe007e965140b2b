/*
 * Checks where a characters-screen launch ends. A first launch waits for SelectChar and goes to
 * GarageMenu, later launches go to the saved garage, and isComeOtherScene holds the characters
 * screen until a click.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CharacterScreenTests : GameTest
{
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void FirstLaunchStaysSelectCharGoesToGarageMenuAndLaterLaunchesToTheSavedGarage()
    {
        CharacterMenu.isComeOtherScene = false;
        CharactersScene.Build();
        Frames(2);
        Assert.Equal("Characters", Scene);

        Assert.True(Program.Click("SelectChar"));
        Frames();
        Assert.Equal("GarageMenu", Scene);

        var select = Add<GarageSelect>("GarageSelect");
        select.Loading = Make("Loading");
        select.SelectGarage(Add<Button>("Garage"));
        Frames();
        Assert.Equal("Garage", Scene);

        // Relaunch keeps the same data folder, so the garage that SelectGarage saved is read
        // again.
        Relaunch();
        CharactersScene.Build();
        Frames();
        Assert.Equal("Garage", Scene);

        Relaunch();
        CharacterMenu.isComeOtherScene = true;
        CharactersScene.Build();
        Frames();
        Assert.Equal("Characters", Scene);
        Program.Click("SelectChar");
        Frames();
        Assert.Equal("Garage", Scene);
    }
}
