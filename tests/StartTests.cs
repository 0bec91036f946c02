/*
 * Drives the game through scripted text commands handed to Play.Run, then checks the text it
 * prints: log lines, message boxes and dumps of UI fields. Scripts are built by joining the LogIn
 * and Named templates with extra commands. NewPlayer runs a first session and returns its data
 * directory. Passing that directory to a later Play.Run starts the run as a returning player with
 * that save. The version test changes a process environment variable and puts the old value back
 * in finally.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class StartTests
{
    /// <summary>
    /// The {0} placeholder is the ID and {1} is the password. The frames lines pad the script
    /// before typing and after the submit.
    /// </summary>
    const string Login = "frames 30\ntype CWLogindlg.m_kInput {0}\ntype CWLogindlg.m_kInput2 {1}\nclick CWLogindlg.SubmitText\nframes 60\n";
    /// <summary>
    /// The {0} placeholder is the character name. The closing seconds 3 gives time after the name
    /// is sent before the next command.
    /// </summary>
    const string Name = "type CWGameNameInput.m_kInput {0}\nclick CWGameNameInput.OnSendName\nseconds 3\n";

    /// <summary>
    /// For example, LogIn("pilot1", "secret1") types pilot1 into m_kInput and secret1 into
    /// m_kInput2.
    /// </summary>
    static string LogIn(string id, string pass) => string.Format(Login, id, pass);
    static string Named(string name) => string.Format(Name, name);

    // A first session: a new ID registers, names its character and skips the tutorial.
    static string NewPlayer(string id, string pass, string name)
    {
        // Each call gets its own directory, and callers pass it to later runs to reuse the save
        // this session leaves.
        string dir = Play.NewDataDir();
        // The order follows a first-time user: log in, press start, give a name, then skip the
        // tutorial before quitting.
        Play.Run("game", LogIn(id, pass) + "click ShipMainUI.GameStart\n" + Named(name) + "click CWTutorial.SkipFuction\nseconds 2\nquit\n", dir);
        return dir;
    }

    [Fact]
    public void GameBootsThroughTheNativeCoreAndConnects()
    {
        // No directory is passed, so this only checks that the game boots, connects and shows the
        // login dialog.
        string output = Play.Run("game", "frames 30\nshow IDPassDlg\nquit\n");
        Assert.Contains("CBCreateUnity End!", output);
        Assert.Contains("connecting.127.0.0.1", output);
        Assert.Contains("UI Root/IDPassDlg/m_kInput2", output);
        Assert.DoesNotContain("Exception", output);
    }

    // J1: the PC dialog logs a new ID in; the start button asks a first-time user for a name, and the
    // name goes to the server and the name label; the tutorial follows.
    [Fact]
    public void NewPlayerLogsInNamesTheCharacterAndGetsTheTutorial()
    {
        // The show NameInput before naming proves the name dialog opened. The shows after naming
        // check the stored name and the tutorial page.
        string output = Play.Run("game", LogIn("pilot1", "secret1") + "click ShipMainUI.GameStart\nshow NameInput\n" +
            Named("Captain") + "show ClientManager\nshow Tutorial\nquit\n");
        Assert.Contains("UI Root/NameInput/m_kInput", output);
        Assert.Contains("ClientManager/m_kszUserName: \"Captain\"", output);
        Assert.Contains("UI Root/Tutorial/Page1", output);
        Assert.DoesNotContain("Exception", output);
    }

    // J2: a returning player's start button shows the offline report and the home stage panel, with the
    // ship at its player group's stage.
    [Fact]
    public void StartButtonShowsTheReportAndTheHomeStage()
    {
        string dir = NewPlayer("pilot1", "secret1", "Captain");
        // The name dialog is dumped before start. The assertion further down expects its input to
        // be absent for a returning player.
        string output = Play.Run("game", LogIn("pilot1", "secret1") + "show NameInput\nclick ShipMainUI.GameStart\nseconds 2\nshow\nshow World\nquit\n", dir);
        Assert.Contains("ClientManager/m_kszUserName: \"Captain\"", output);
        // the ship at the world's corner: of the nine map places around it, the four inside the world have a map
        Assert.Equal(4, Regex.Matches(output, "World/Map\\(Clone\\)  \\[Transform, CWMap\\]").Count);
        // A fresh save reports a kill count of zero.
        Assert.Contains("UI Root/Report/m_kKillCount: \"0\"", output);
        Assert.Contains("UI Root/WAIT/", output);
        Assert.DoesNotContain("UI Root/NameInput/m_kInput", output);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void LoginRefusesAShortIDAndAWrongPassword()
    {
        string dir = NewPlayer("pilot1", "secret1", "Captain");
        // The short ID abc gives an error popup, which OnButton1 closes. The dialog dump then
        // shows the typed ID is kept, and a second login tries the right ID with a wrong password.
        string output = Play.Run("game", LogIn("abc", "secret1") + "click CWPopupMenu.OnButton1\nshow IDPassDlg\n" +
            LogIn("pilot1", "wrong99") + "seconds 1\nquit\n", dir);
        Assert.Contains("[MessageBox] PcloginError1", output);
        Assert.Contains("UI Root/IDPassDlg/m_kInput: UIInput=abc", output);
        Assert.Contains("[MessageBox] Fail Pclogin", output);
    }

    [Fact]
    public void NameInputStripsMarkupAndRefusesShortAndTakenNames()
    {
        string dir = NewPlayer("pilot1", "secret1", "Captain");
        string output = Play.Run("game", LogIn("pilot2", "secret2") + "click ShipMainUI.GameStart\n" +
            Named("[ff0000]Abc[-]") + "show NameInput\n" + Named("Captain") + "show NameInput\n" + Named("Major") + "show ClientManager\nquit\n", dir);
        // Ordinal indexes of the two name errors in the output.
        int shortName = output.IndexOf("m_gKMessage: \"NameError1\"", StringComparison.Ordinal);
        int taken = output.IndexOf("m_gKMessage: \"NameError2\"", StringComparison.Ordinal);
        // The taken-name error must come after the short-name error. So the markup form of Abc was
        // stripped and refused as short first, then Captain was refused as taken. The output is
        // the failure message.
        Assert.True(shortName > 0 && taken > shortName, output);
        Assert.Contains("ClientManager/m_kszUserName: \"Major\"", output);
    }

    [Fact]
    public void AnOlderClientIsToldToUpdateAndQuits()
    {
        string dir = NewPlayer("pilot1", "secret1", "Captain");
        // Saved so finally can restore it. If it was unset this is null, and setting null removes
        // the variable again.
        string same = Environment.GetEnvironmentVariable("CW_SERVER_VERSION");
        try
        {
            Environment.SetEnvironmentVariable("CW_SERVER_VERSION", "1");
            // Both runs use the same script and save and differ only in CW_SERVER_VERSION. With 1
            // the login goes through; with 2 the update box and quit appear and no user name is
            // shown.
            string current = Play.Run("game", LogIn("pilot1", "secret1") + "seconds 31\nshow ClientManager\nquit\n", dir);
            Assert.DoesNotContain("UpdateApk", current);
            Assert.Contains("m_kszUserName: \"Captain\"", current);
            Environment.SetEnvironmentVariable("CW_SERVER_VERSION", "2");
            string older = Play.Run("game", LogIn("pilot1", "secret1") + "seconds 31\nshow ClientManager\nquit\n", dir);
            Assert.Contains("[MessageBox] UpdateApkTile: UpdateApk", older);
            Assert.Contains("[Application.Quit]", older);
            Assert.DoesNotContain("m_kszUserName", older);
        }
        finally
        {
            Environment.SetEnvironmentVariable("CW_SERVER_VERSION", same);
        }
    }

    // J1 rename for cash: the name changes and its price is spent; with too little cash left the dialog refuses.
    [Fact]
    public void RenameSpendsCashAndIsRefusedWithoutEnough()
    {
        string dir = NewPlayer("pilot1", "secret1", "Captain");
        string player = Path.Combine(dir, "player.txt");
        // Multiline lets ^ and $ match each line, so only the cash line of the save becomes cash
        // 150.
        File.WriteAllText(player, Regex.Replace(File.ReadAllText(player), "^cash .*$", "cash 150", RegexOptions.Multiline));
        string output = Play.Run("game", LogIn("pilot1", "secret1") + "click ShipMainUI.GameStart\nseconds 2\n" +
            "open IDChange\nshow IDChange\ntype CWIDCahnge.m_kInput Ace\nclick CWIDCahnge.SubmitText\nclick CWPopupMenu.OnButton1\n" +
            "type CWIDCahnge.m_kInput Admiral\nclick CWIDCahnge.SubmitText\nseconds 1\nclick CWPopupMenu.OnButton1\nshow\n" +
            "open IDChange\nseconds 1\nquit\n", dir);
        // The rename price is 100. The first try, Ace, is refused as NameError1; Admiral is
        // accepted. Cash goes 150 - 100, leaving 50, so the second open of IDChange is refused.
        Assert.Contains("UI Root/IDChange/m_kCash: \"100\"", output);
        Assert.Contains("[MessageBox] NameError1", output);
        Assert.Contains("[MessageBox] Success ChangeID", output);
        Assert.Contains("ClientManager/m_kszUserName: \"Admiral\"", output);
        Assert.Contains("m_kGemsText: \"150 - 100\"", output);
        Assert.Contains("[MessageBox] Not enough cash!", output);
    }

    // J1 new password: refused when the two differ; once set, it logs in and the old one doesn't.
    [Fact]
    public void NewPasswordMustBeTypedTwiceTheSame()
    {
        string dir = NewPlayer("pilot1", "secret1", "Captain");
        // The first submit pairs newpass1 with newpass2 and is refused. Only the second field is
        // retyped before the accepted submit.
        string output = Play.Run("game", LogIn("pilot1", "secret1") + "open PassMake\n" +
            "type CWPassMake.m_kInput newpass1\ntype CWPassMake.m_kInput2 newpass2\nclick CWPassMake.SubmitText\nclick CWPopupMenu.OnButton1\n" +
            "type CWPassMake.m_kInput2 newpass1\nclick CWPassMake.SubmitText\nseconds 1\nquit\n", dir);
        Assert.Contains("[MessageBox] PasswordError2", output);
        Assert.Contains("[MessageBox] Success ChangePass", output);
        // Separate runs on the same save: the old password now fails and the new one logs in.
        Assert.Contains("[MessageBox] Fail Pclogin", Play.Run("game", LogIn("pilot1", "secret1") + "seconds 1\nquit\n", dir));
        Assert.Contains("m_kszUserName: \"Captain\"", Play.Run("game", LogIn("pilot1", "newpass1") + "seconds 1\nshow ClientManager\nquit\n", dir));
    }

    // J26: the title takes a name, the lobby's start button shows once connected, and it goes on to the
    // game, where the player logs in, starts and launches.
    [Fact]
    public void TitleTakesANameShowsTheLobbyButtonAndLoadsTheGame()
    {
        // The title scene takes a name and logs in once. After GameStart the game scene shows its
        // own login dialog, so the script logs in a second time.
        string output = Play.Run("title", "frames 10\ntype NameInput.m_kInput Ace\nclick NameInput.InputString\nshow Lobby\n" +
            LogIn("pilot1", "secret1") + "show Lobby\nclick NameInput.GameStart\nframes 30\nshow IDPassDlg\n" + LogIn("pilot1", "secret1") +
            "click ShipMainUI.GameStart\n" + Named("Ace") + "click CWTutorial.SkipFuction\nseconds 2\nclick ShipMainUI.ShowWar\nseconds 4\nshow WAR\nquit\n");
        // The lines starting with > are echoed commands. The lobby button dump must follow the
        // first login echo, which shows the button appears only after connecting.
        int button = output.IndexOf("UI Root/Lobby/m_gButtern", StringComparison.Ordinal);
        int login = output.IndexOf("> type CWLogindlg", StringComparison.Ordinal);
        Assert.True(button > login && login > 0, output);
        // The search is limited to output after the GameStart click, so the login dialog found
        // there belongs to the game scene.
        Assert.Contains("UI Root/IDPassDlg/m_kInput2", output.Substring(output.IndexOf("> click NameInput.GameStart", StringComparison.Ordinal)));
        Assert.Contains("UI Root/WAR/m_gReturnLabel: \"return\"", output);
        Assert.DoesNotContain("is null", output);
        Assert.DoesNotContain("Exception", output);
    }
}
