// There is no audio device here: the sounds the screens ask for are named and not played.
using System;

public class SoundManager : MonoBehaviourSingleton<SoundManager>
{
    public enum SINGLE_TYPE
    {
        NONE,
        IGNORE_NEW_SOUND_FOR_SECOND,
    }

    public static string GetUIAudioPath(string audioName)
    {
        return "Sounds/UI/" + audioName;
    }

    public void Play2D(string audioPath, float delay = 0f, bool loop = false, float volume = 1f, Action onComplete = null, float fadeInTime = 0f, string singleKey = null, SINGLE_TYPE singleType = SINGLE_TYPE.NONE, bool ignoreTimeScale = false)
    {
    }

    public void StopSingleAudio(string audioPath)
    {
    }
}
