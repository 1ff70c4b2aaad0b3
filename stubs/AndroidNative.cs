// Stand-in for the Android native plug-in: AdMob interstitials and the Google Play sign-in and
// leaderboard services, plain. Each call prints what it was given; no service is reached.
using UnityEngine;

public class SA_Singleton<T> where T : MonoBehaviour, new()
{
    static T _instance;

    /// <summary>One T, made on first use on an object of its own that is kept across scenes.</summary>
    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                Object.DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
            return _instance;
        }
    }
}

public class AndroidAdMobController : MonoBehaviour
{
    public bool IsInited;
    public string InterstisialUnitId;

    public void Init(string id)
    {
        IsInited = true;
        SetInterstisialsUnitID(id);
    }

    public void SetInterstisialsUnitID(string id) { InterstisialUnitId = id; }
    public void StartInterstitialAd() { Debug.Log("AdMob: interstitial " + InterstisialUnitId + " shown"); }
}

public class GooglePlayConnection : MonoBehaviour
{
    public void connect() { Debug.Log("Google Play: connect"); }
}

public class GooglePlayManager : MonoBehaviour
{
    public void submitScoreById(string id, int score) { Debug.Log("Google Play: submit score " + score + " to " + id); }
    public void reportAchievementById(string id) { Debug.Log("Google Play: achievement " + id); }
}
