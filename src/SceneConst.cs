using UnityEngine;

/// <summary>
/// String names for scene changes, kept in one place so callers never type them by hand.
/// </summary>
public class SceneConst
{
    public const string S0_MENU = "MenuScreen";
    public const string S1_GAME = "GameScreen";
}
