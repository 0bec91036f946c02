using System.Text.RegularExpressions;
using Xunit;

public class FightTests
{
    // A new player: logs in, names the character, skips the tutorial (the starter ship: a cannon, a
    // picking block, a booster) and is at the home stage.
    const string NewPlayer = "frames 30\ntype CWLogindlg.m_kInput pilot1\ntype CWLogindlg.m_kInput2 secret1\n" +
        "click CWLogindlg.SubmitText\nframes 60\nclick ShipMainUI.GameStart\ntype CWGameNameInput.m_kInput Captain\n" +
        "click CWGameNameInput.OnSendName\nseconds 3\nclick CWTutorial.SkipFuction\nseconds 2\n";
    // Launch, and come down to the lowest flying height with the height buttons and the slider.
    const string Launch = "click ShipMainUI.ShowWar\nseconds 4\nclick CWShipTrasnform.OnHeightLow\nseconds 1\n" +
        "click CWShipTrasnform.OnHeightRelease\nclick CWWarGame.OnHeightSlider\n";
    // Fly with the joystick (a drag towards x,y) for some seconds, then let it go.
    static string Fly(string dir, int seconds) => $"click CWUIJoystick.OnDragFuction {dir}\nseconds {seconds}\nclick CWUIJoystick.OnPress false\nseconds 1\n";
    // Taps on the screen where the target shows: each aims there and shoots (the screen is shown between).
    static string Taps(string at, int n)
    {
        string s = "";
        for (int i = 0; i < n; i++) s += $"click CWWarGame.OnClickFuction {at}\nseconds 0.5\nshow\nseconds 0.5\n";
        return s;
    }

    static string Run(string commands, string dir = null) => Play.Run("game", NewPlayer + commands + "quit\n", dir);

    // J3: the launch shows the WAR panel; flown near the turret in front, the player's taps on it
    // hit it (20 a cannon shot, 1 energy each) until it breaks: its stars and its energy come in.
    [Fact]
    public void LaunchedHeroShootsATurretDownForStarsAndEnergy()
    {
        string output = Run(Launch + "show\n" + Fly("0.38,0.93", 4) + Taps("828,450,0", 6) + "seconds 2\nshow\n");
        Assert.Contains("UI Root/WAR/m_gReturnLabel: \"return\"", output);
        Assert.Contains("UI Root/HUD_EXP/Value/m_kLabel: \"0/10\"", output);
        Assert.Contains("UI Root/DamageShow(Clone): \"20\"", output);
        Assert.Contains("UI Root/EnergyUse: \"-1\"", output);
        Assert.Contains("MessageLine(Clone): \"Energycharge_turret\"", output);
        Assert.Contains("UI Root/HUD_EXP/Value/m_kLabel: \"2/10\"", output);
        Assert.DoesNotContain("Exception", output);
    }
}
