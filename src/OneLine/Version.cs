/*
 * Gives the app's bundle version as Unity's Application.version reports it.
 */
using UnityEngine;

namespace OneLine
{
    public static class Version
    {
        public static string BundleVersion
        {
            get { return Application.version; }
        }
    }
}
