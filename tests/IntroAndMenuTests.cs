/*
 * Tests the intro scene and the main menu, which players work by gazing. "look" starts a button's
 * focus meter, "away" stops it and "click" fills it at once. The tests check pictogram fades,
 * animation speeds, scene loads, button angles on an arc in front of the camera, and which menu's
 * buttons are switched on.
 */
using UnityEngine;

public class IntroAndMenuTests
{
    [Fact]
    public void TheIntroFadesInAndItsButtonOpensTheMainSceneOnceItsAnimationEnds()
    {
        using Game game = new Game(Scenes.Intro);
        // After a 2 s fade-in, looking at the button for 0.5 s sets things going.
        game.Do("wait 2", "look Button", "wait 0.5");
        Material[] pictograms = Game.Find<Intro>("Intro")._mats;
        // Every pictogram has faded in fully.
        Assert.All(pictograms, m => Assert.Equal(1f, m.GetFloat("_Alpha")));
        // While the button is in use, the pictogram animation is paused and the button is off.
        Assert.Equal(0f, Game.Find<DisplayPictograms>("Pictograms")._anim.speed);
        Assert.False(Game.Find<FocusButtonIntro>("Intro/Button")._isOn);

        // A second later the animation runs again, but the intro scene is still loaded.
        game.Do("wait 1");
        Assert.Equal(1f, Game.Find<DisplayPictograms>("Pictograms")._anim.speed);
        Assert.Equal(Scenes.Intro, Engine.LoadedScene);
        // Only after the animation ends does the main scene load.
        game.Do("wait 1.5");
        Assert.Equal(Scenes.Main, Engine.LoadedScene);
    }

    [Fact]
    public void MenuButtonsLieOnAnArcAndTheFocusMeterFillsInOneAndAHalfSeconds()
    {
        using Game game = new Game();
        game.Do("wait 1");
        FocusButton[] main = GameObject.Find("OculusUIManager/Menus/MainMenu").GetComponentsInChildren<FocusButton>();
        // Five buttons, 20 degrees apart and centred on 180.
        Assert.Equal(new[] { 140f, 160f, 180f, 200f, 220f }, main.Select(b => b._desiredAngle));
        Vector3 center = GameObject.FindWithTag("MainCamera").transform.position - Vector3.up * 0.7f;
        // Buttons sit 2.5 units from a point 0.7 below the camera. The middle one, at 180 degrees,
        // lies in front with a larger z.
        Assert.Equal(2.5f, (main[2].transform.position - center).magnitude, 2);
        Assert.True(main[2].transform.position.z > center.z);

        game.Do("look survival");
        Assert.True(Game.Find<Tooltip>("survival")._anim.GetBool("focused"));
        // At 1.4 s the 1.5 s meter is not yet full, so nothing is chosen. By 2.0 s survival has
        // been chosen.
        game.Do("wait 1.4");
        Assert.Equal(Phase.MainMenu, Globals.phase);
        game.Do("wait 0.6");
        Assert.Equal("survival", Globals.gameMode);
        Assert.NotEqual(Phase.MainMenu, Globals.phase);
        // Looking away unfocuses the tooltip.
        game.Do("away");
        Assert.False(Game.Find<Tooltip>("survival")._anim.GetBool("focused"));
    }

    [Fact]
    public void TheMainMenuOpensWithoutALogo()
    {
        using Game game = new Game();
        // Removing the logo before the menu opens must neither stop the buttons from turning on
        // nor throw.
        OculusUIManager.instance._logo = null;
        game.Do("wait 1");
        Assert.All(GameObject.Find("OculusUIManager/Menus/MainMenu").GetComponentsInChildren<FocusButton>(), b => Assert.True(b._isOn));
        Assert.DoesNotContain("Exception", game.Output.ToString());
    }

    [Fact]
    public void MenuActionsOpenMenusAndAClickCompletesTheMeter()
    {
        using Game game = new Game();
        game.Do("wait 0.5").Choose("multiplayer");
        Assert.Equal(Phase.MultiplayerMenu, Globals.phase);
        FocusButton[] buttons = GameObject.Find("OculusUIManager/Menus/MultiplayerMenu").GetComponentsInChildren<FocusButton>();
        // Four buttons, 25 degrees apart, again centred on 180.
        Assert.Equal(new[] { 142.5f, 167.5f, 192.5f, 217.5f }, buttons.Select(b => b._desiredAngle));

        // A click completes the meter at once, switching the main menu's buttons on and the
        // multiplayer ones off.
        game.Do("look menu_MainMenu", "click", "wait 0.5");
        Assert.All(GameObject.Find("OculusUIManager/Menus/MainMenu").GetComponentsInChildren<FocusButton>(), b => Assert.True(b._isOn));
        Assert.All(buttons, b => Assert.False(b._isOn));

        // The first exit click leaves the phase at the main menu. Only the second one ends the
        // engine.
        game.Do("look MainMenu/exit", "click", "wait 0.5");
        Assert.Equal(Phase.MainMenu, Globals.phase);
        game.Do("look MainMenu/exit", "click", "wait 0.5");
        Assert.True(Engine.HasQuit);
    }
}
