// Stand-in for AutoFade (the fading scene change): a plain scene change through Application.LoadLevel; the fade is not drawn.
using UnityEngine;

public static class AutoFade
{
    public static void LoadLevel(string levelName, float fadeOutTime, float fadeInTime, Color color) { Application.LoadLevel(levelName); }
}
