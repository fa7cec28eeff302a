using UnityEngine;

/// <summary>
/// Plays the game's sounds by clip name. There is no audio output here, so playing a clip logs it; the
/// clip last played and the one looping are kept.
/// </summary>
public static class AudioManager
{
    public static string _LastSound;
    public static string _LoopingSound;

    public static void Sound(string clipName, bool loop)
    {
        _LastSound = clipName;
        if (loop)
        {
            _LoopingSound = clipName;
        }
        Debug.Log("Sound: " + clipName + (loop ? " (looping)" : string.Empty));
    }
}
