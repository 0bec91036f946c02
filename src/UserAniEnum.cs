/*
 * Animation index that the native side reports for a walking avatar (CBGetUserAnimation);
 * 0 is none, n plays the nth clip of the Animation component.
 */
public enum UserAniEnum
{
    MOVESTART = 1,
    DIE = 2,
    ATTACK = 3,
    UPDAMAGE = 4,
}
