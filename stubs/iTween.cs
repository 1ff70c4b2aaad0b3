// Stand-in for the iTween animation plug-in: the members the scripts call. Plain: a shake is an
// iTween component on the object, and Stop removes it.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public Hashtable args;

    /// <summary>A Hashtable of the name and value pairs given.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void ShakePosition(GameObject target, Hashtable args)
    {
        target.AddComponent<iTween>().args = args;
    }

    public static void Stop(GameObject target)
    {
        while (target.GetComponent<iTween>()) Destroy(target.GetComponent<iTween>());
    }
}
