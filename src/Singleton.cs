using UnityEngine;

/// <summary>
/// The one T of the game, made on first use on an object of its own that lives on across scene loads.
/// </summary>
public class Singleton<T> where T : MonoBehaviour, new()
{
    private static T _instance;

    public static T Instance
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
