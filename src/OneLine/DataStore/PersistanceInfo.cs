/*
 * A generic base that gives each saved type one shared instance, loaded lazily from
 * CryptPlayerPrefs under the type's name and written back as JSON by Save.
 */
using System;
using Belravio;
using UnityEngine;

namespace OneLine.DataStore
{
    /// <summary>
    /// Data saved encrypted: read once under the type's name, new when absent.
    /// </summary>
    [Serializable]
    public class PersistanceInfo<T> where T : PersistanceInfo<T>, new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    var json = CryptPlayerPrefs.GetString(typeof(T).Name);
                    // Empty or missing saved text gives a new object that holds its field
                    // defaults.
                    instance = string.IsNullOrEmpty(json) ? new T() : JsonUtility.FromJson<T>(json);
                }
                return instance;
            }
        }

        public void Save(bool prettyPrint = false, bool isSyncImmediately = true)
        {
            CryptPlayerPrefs.SetString(typeof(T).Name, JsonUtility.ToJson(this, prettyPrint));
            if (isSyncImmediately)
            {
                // Passing false leaves the preferences unwritten until Unity saves them later,
                // such as on quit.
                PlayerPrefs.Save();
            }
        }
    }
}
