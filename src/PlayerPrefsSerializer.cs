/*
 * Writes pending PlayerPrefs changes to disk through a single call.
 */
using UnityEngine;

public static class PlayerPrefsSerializer
{
    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
