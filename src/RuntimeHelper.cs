/*
 * Checks the platform and the system language on Unity's Application each time, without caching.
 */
using UnityEngine;

public static class RuntimeHelper
{
    public static bool IsIOS
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer; }
    }

    public static bool IsJpLanguage
    {
        get { return Application.systemLanguage == SystemLanguage.Japanese; }
    }
}
