/*
 * Checks connectivity when the scene starts: reachability first, then a ping that Update polls for
 * up to waitingTime seconds. A reply connects to the game service and hides the checkinternet
 * notice, while no connection or a timeout shows it. Clicking a collider whose ButtonId id is
 * "cancel" hides the notice and sets _checkinternet, which from then on only silences the log
 * line.
 */
using UnityEngine;

public class CheckInternet : MonoBehaviour {

    const bool allowCarrierDataNetwork = false;
    const string pingAddress = "8.8.8.8"; // Google Public DNS server
    const float waitingTime = 2.0f;

    public ButtonId buttonPressed;
    RaycastHit hit;
    public AudioClip hurryClip;

    void Start()
    {
        CheckNetwork ();
        // Undoes any zero time scale left by the previous scene.
        Time.timeScale = 1;
    }
    
    private void CheckNetwork()
    {
        bool connection;
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                connection = true;
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                connection = allowCarrierDataNetwork;
                break;
            default:
                connection = false;
                break;
        }
        
        if (!connection)
        {
            InternetIsNotAvailable();
            return;
        }
        
        ping = new Ping(pingAddress);
        pingStartTime = Time.time;
    }
    private void InternetIsNotAvailable()
    {
        // _checkinternet only suppresses the log; the notice is still shown.
        if (!_checkinternet)
        {
            Debug.Log("No Internet :(");
        }
        checkinternet.SetActive(true);
    }
    private void InternetAvailable()
    {
        Debug.Log("Internet is available! ;)");
        SA_Singleton<GooglePlayConnection>.instance.connect();
        checkinternet.SetActive(false);
    }

    public GameObject checkinternet;
    public bool _checkinternet;
    private Ping ping;
    float pingStartTime;

    // Update is called once per frame
	void Update () {
        if (ping != null)
        {
            // Ping is cleared after one result, so the check runs once per scene start.
            bool stopCheck = true;
            if (ping.isDone)
            {
                InternetAvailable();
            }
            else if (Time.time - pingStartTime < waitingTime)
            {
                stopCheck = false;
            }
            else
            {
                InternetIsNotAvailable();
            }
            
            if (stopCheck)
            {
                ping = null;
            }
        }
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                // Objects without a ButtonId give null, which the test below allows for.
                buttonPressed = hit.collider.gameObject.GetComponent<ButtonId>();
                if (buttonPressed != null && buttonPressed.id == "cancel")
                {
                    checkinternet.SetActive(false);
                    _checkinternet = true;
                }
            }
        }
	}
}
