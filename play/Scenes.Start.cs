// The start's part of the game scene: the log-in, name, rename and password dialogs, the start
// button's panels (report, tutorial) and the widgets their scripts need in place.
using UnityEngine;

public static partial class Scenes
{
    static partial void WireStart()
    {
        Main.m_gNameInput = Child(UiRoot, "NameInput", false, "CWGameNameInput");
        Main.m_gReport = Child(UiRoot, "Report", false, "CWGameReport");
        Main.m_gTutorial = Child(UiRoot, "Tutorial", false, "CWTutorial");
        // The tutorial's pages 1..18: the even ones from 8 on wait for a condition, the others a click.
        var pages = new CWTutoPage[18];
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i] = Child(Main.m_gTutorial, "Page" + (i + 1), false, "CWTutoPage").GetComponent<CWTutoPage>();
            pages[i].m_Type = i + 1 >= 8 && i + 1 <= 16 && (i + 1) % 2 == 0 ? CWTutoPage.TYPE.CONDITION : CWTutoPage.TYPE.CLICK;
        }
        Main.m_gTutorial.GetComponent<CWTutorial>().m_gTutoPage = pages;
        GameObject move = Child(UiRoot, "MoveUI", true, "CWMoveUI");
        Child(move, "Arrow", false);
        Main.m_gCWMoveUI = move.GetComponent<CWMoveUI>();
        Child(UiRoot, "IDChange", false, "CWIDCahnge", "CWMakeIDDlg");
        Child(UiRoot, "PassMake", false, "CWPassMake");
        // The HUD tweens that the code plays by number (3: the gems label, when cash changes).
        Main.m_kTween = new TweenScale[5];
        for (int i = 0; i < Main.m_kTween.Length; i++)
            Main.m_kTween[i] = Child(UiRoot, "Tween" + i, true, "TweenScale").GetComponent<TweenScale>();
        // The quest button that the stage plays a tween on.
        Find<CWAchievement>().m_gQuestButton = Child(UiRoot, "QuestButton", true, "TweenScale", "TweenPosition");
    }
}
