// Stand-in for the Unity engine: scene loading, quitting, reachability and Ping.
using System;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }
        public static int loadedLevel { get; internal set; }
        /// <summary>Set by the host.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void LoadLevel(string name)
        {
            Console.WriteLine("LoadLevel " + name);
            Host.sceneAsked = name;
        }

        public static void LoadLevel(int index) { LoadLevel(index == loadedLevel ? loadedLevelName : index.ToString()); }

        public static void Quit()
        {
            Console.WriteLine("Quit");
            Host.quit = true;
        }
    }

    public class Ping
    {
        public bool isDone { get; }

        /// <summary>
        /// Sends nothing to the address given: it pings this machine (127.0.0.1, or the host in
        /// UNITY_PING_HOST), waiting up to a second, so a reply is in by the next frame.
        /// </summary>
        public Ping(string address)
        {
            string host = Environment.GetEnvironmentVariable("UNITY_PING_HOST") ?? "127.0.0.1";
            try { isDone = new System.Net.NetworkInformation.Ping().Send(host, 1000).Status == IPStatus.Success; }
            catch (PingException) { }
        }
    }
}
