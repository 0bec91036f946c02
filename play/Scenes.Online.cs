// The online part of the game scene: friends and the friend call, other players and PvP, the chat,
// the dungeon, quests and the rankings (jobs J12 to J17).
using UnityEngine;

public static partial class Scenes
{
    static partial void WireOnline()
    {
        // Chat: the input line the player sends from.
        Child(UiRoot, "Chatt", true, "CWChatt");
    }
}
