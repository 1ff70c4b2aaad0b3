// Stand-in for the Mad Level Manager plug-in: the level profile (stars, completion) as the scripts
// call it, saved in PlayerPrefs under "level/name".
using UnityEngine;

namespace MadLevelManager
{
    public static class MadLevel
    {
        public static string currentLevelName { get { return Application.loadedLevelName; } }
    }

    public static class MadLevelProfile
    {
        public static void SetLevelBoolean(string level, string name, bool value)
        {
            PlayerPrefs.SetInt(level + "/" + name, value ? 1 : 0);
        }

        public static void SetCompleted(string level, bool completed)
        {
            SetLevelBoolean(level, "completed", completed);
        }
    }
}
