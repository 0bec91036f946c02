/*
 * Saved preferences of the game (scripts alias PlayerPrefs to it); they take nothing from it yet.
 */
public static class CWPlayerPrefs
{
}
