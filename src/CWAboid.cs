/*
 * Obstacle avoidance of the player's ship; off unless switched on.
 */
public static class CWAboid
{
    public static bool g_bAvoidflag;
}
