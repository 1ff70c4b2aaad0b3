/*
 * Runs one round of a hex-grid bubble shooter. Start builds the board from level data; touches aim
 * the cannon, release fires, and Update moves the shot each frame until IsFinalParkingIndex says
 * it rests. ParkBubble snaps it into a cell, pops same-colour chains of three or more, drops
 * bubbles cut off from the top row, scores them and loads the next shooter, lowering the board
 * every few parks. The clock running out or bubbles reaching the bottom loses, and an empty grid
 * wins; both freeze time two seconds later. Update also polls a ping and handles menu buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MadLevelManager;

public class BubbleManager : MonoBehaviour
{
    /// <summary>
    /// Tells RemoveBubbles whether a group is a matched chain or bubbles cut off from the top row.
    /// </summary>
    enum RemoveType { ChainRemoval, UnlinkRemoval };

    const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";
    /// <summary>
    /// When false, a connection over mobile data counts as offline and no ping is sent.
    /// </summary>
    const bool allowCarrierDataNetwork = false;
    const string pingAddress = "8.8.8.8"; // Google Public DNS server
    /// <summary>
    /// Seconds a ping may take before Update gives up and reports no connection.
    /// </summary>
    const float waitingTime = 2.0f;

    public GameObject ball;
    public GameObject cannon;
    public GameObject compressor; // Bối cảnh được thu gọn theo thời gian do vuông góc delta x = 0.866 x độ dài cạnh tam giác đều
    public int timeBeforeNewRoot = 3; // thu gọn bối cảnh 3 lần.
    /// <summary>
    /// Fraction of a bubble diameter at which two bubbles count as touching; below 1 the shot parks
    /// slightly before the sprites meet.
    /// </summary>
    public float collisionEpsilon = 0.82f;

    /// <summary>
    /// Aim in degrees, with 90 pointing straight up; kept within the clamp applied in
    /// HandleTouchMoved.
    /// </summary>
    private float _shootingAngle = 90;
    private int _compressorLevel; // Cấp nén
    /// <summary>
    /// Parks since the compressor last moved down; ParkBubble compares it with timeBeforeNewRoot.
    /// </summary>
    private int _newRoot;

    private BubbleGrid _grid;
    /// <summary>
    /// The bubble on the cannon or in flight; it becomes a grid cell once parked.
    /// </summary>
    private Bubble _shooter;
    /// <summary>
    /// Preview bubble whose colour the next shooter takes.
    /// </summary>
    private Bubble _next;
    public bool _fired; // Nút được nhấn hay chưa?
    /// <summary>
    /// World rectangle of the board, centred on the origin; its top drops by one row height with
    /// each compression.
    /// </summary>
    private LBRect _boundRect;

    public AudioClip destroyGroupClip;
    public AudioClip hurryClip;
    public AudioClip launchClip;
    public AudioClip loseClip;
    public AudioClip newRootSoloClip;
    public AudioClip nohClip;
    public AudioClip reboundClip;
    public AudioClip stickClip;

    public Sprite _bubble_1;
    public Sprite _bubble_2;
    public Sprite _bubble_3;
    public Sprite _bubble_4;
    public Sprite _bubble_5;
    public Sprite _bubble_6;
    public Sprite _bubble_7;
    public Sprite _bubble_8;

    /// <summary>
    /// Unit direction of the shot in flight; dx flips sign on each side-wall bounce.
    /// </summary>
    private float _dx;
    private float _dy;
    /// <summary>
    /// Scratch flags shared by GetChain and GetUnlinked; each clears it before its search, so only
    /// one search may use it at a time.
    /// </summary>
    private bool[,] _visited;
    public GameObject MenuWin;
    public GameObject MenuLose;
    public GameObject GameOver;
    private int score = 0;
    public GUIText scoretext;
    /// <summary>
    /// Best score, read from PlayerPrefs in Start and written back only on a win.
    /// </summary>
    public int HighScore;
    public GUIText highscore;
    /// <summary>
    /// Remaining time, counted down by Clock; Seconds holds the fractional part of the current
    /// minute.
    /// </summary>
    public float Minutes;
    public float Seconds = 59;
    public ButtonId buttonPressed;
    RaycastHit hit;


    public GameObject Star1;
    public GameObject Star2;
    public GameObject Star3;
    public int number;
    public bool _checkscore5000;
    public bool _checkscore10000;

    string InterstitialUnitId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

    /// <summary>
    /// Sets up the interstitial ad controller once, or swaps in this scene's unit id if the
    /// controller was already set up with another.
    /// </summary>
    void Awake()
    {
        if (SA_Singleton<AndroidAdMobController>.instance.IsInited)
        {
            if (!SA_Singleton<AndroidAdMobController>.instance.InterstisialUnitId.Equals(InterstitialUnitId))
            {
                SA_Singleton<AndroidAdMobController>.instance.SetInterstisialsUnitID(InterstitialUnitId);
            }
        }
        else
        {
            SA_Singleton<AndroidAdMobController>.instance.Init(InterstitialUnitId);
        }
    }

    public void ShowBanner()
    {
        SA_Singleton<AndroidAdMobController>.instance.StartInterstitialAd();
    }

    /// <summary>
    /// Example: scene Level1 with this component on an object named Manager gives Level1_Manager.
    /// </summary>
    public string sceneBannerId
    {
        get { return Application.loadedLevelName + "_" + gameObject.name; }
    }


    void Start()
    {
        // Win and loss set the global time scale to zero, and reloading the scene does not restore
        // it, so it is reset here.
        Time.timeScale = 1;
        _grid = GetComponent<BubbleGrid>();
        // Sized to the grid so the searches can mark every cell.
        _visited = new bool[G.rows, G.cols];

        cannon.transform.position = GetShooterPosition();

        // Builds the board and the first shooter before anything reads the grid.
        LoadNextLevel();

        // GetInt yields 0 when no high score has been saved.
        HighScore = PlayerPrefs.GetInt("HighScore");

        scoretext.text = "Score : " + score;
        highscore.text = "High Score : " + HighScore;
        CheckNetwork();
    }
    /// <summary>
    /// Ping is only started when reachability allows it; Update then polls the result frame by
    /// frame.
    /// </summary>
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

        // Ping and pingStartTime are read by Update, which clears ping after one outcome.
        ping = new Ping(pingAddress);
        pingStartTime = Time.time;
    }
    private void InternetIsNotAvailable()
    {
        Debug.Log("No Internet :(");
    }
    private void InternetAvailable()
    {
        Debug.Log("Internet is available! ;)");
        // Connects and submits the current score; winCallback runs the check again so the final
        // score is sent.
        SA_Singleton<GooglePlayConnection>.instance.connect();
        SA_Singleton<GooglePlayManager>.instance.submitScoreById(LEADERBOARD_ID, score);
    }

    private Ping ping;
    public GUIText realtime;
    float pingStartTime;
    void Update()
    {
        if (ping != null)
        {
            // Stays true unless still waiting, so ping is dropped after exactly one result:
            // answered, or timed out after waitingTime seconds.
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
        this.Clock();

        // Aiming and firing input is ignored while a shot is in flight, and only the first touch
        // counts.
        if (!_fired && Input.touchCount > 0)
        {
            var t = Input.GetTouch(0);
            Finger f = new Finger();
            f.x = t.position.x;
            f.y = t.position.y;

            if (t.phase == TouchPhase.Began)
            {
                HandleTouchBegan(f);
            }
            if (t.phase == TouchPhase.Moved)
            {
                HandleTouchMoved(f);
            }
            if (t.phase == TouchPhase.Ended)
            {
                HandleTouchEnded(f);
            }
            if (t.phase == TouchPhase.Canceled)
            {
                HandleTouchCanceled(f);
            }
        }

        // Moves the shot one fixed step per frame; the step does not scale with frame time.
        if (_fired)
        {
            Vector3 position = _shooter.transform.position;
            float x = position.x;
            float y = position.y;

            // The returned direction replaces the stored one because a wall bounce may have
            // reversed dx.
            ParkingStateInfo info = IsFinalParkingIndex(G.bubbleSpeed, collisionEpsilon, 
                x, y, _dx, _dy, true); // Kiểm tra view từ viên đạn theo hướng được đặt
            _dx = info.dx;
            _dy = info.dy;
            x = info.x;
            y = info.y;

            // A final step snaps the bubble into its cell, resolves matches and loads the next
            // shooter.
            if (info.final)
            {
                ParkBubble(new Vector3(x, y));
            }
            else
            {
                _shooter.transform.position = new Vector3(x, y, position.z);
            }

            // Checked only while a shot is flying, right after it moves or parks.
            WinOrLose();
        }
        // Menu buttons are 3D colliders carrying a ButtonId, and the id picks the scene to load or
        // the action to take.
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.gameObject.GetComponent<ButtonId>())
                {
                    buttonPressed = hit.collider.gameObject.GetComponent<ButtonId>();

                    if (buttonPressed.id == "next")
                    {
                        Singleton<AudioManager>.Instance.Play(hurryClip);
                        Application.LoadLevel("Map");
                    }
                    if (buttonPressed.id == "again")
                    {
                        Singleton<AudioManager>.Instance.Play(hurryClip);
                        Application.LoadLevel(Application.loadedLevel);
                    }
                    if (buttonPressed.id == "map")
                    {
                        Singleton<AudioManager>.Instance.Play(hurryClip);
                        Application.LoadLevel("Map");
                    }
                    if (buttonPressed.id == "leaderboard")
                    {
                        Singleton<AudioManager>.Instance.Play(hurryClip);
                        Application.LoadLevel("Leaderboard");
                    }
                    if (buttonPressed.id == "exit")
                    {
                        Singleton<AudioManager>.Instance.Play(hurryClip);
                        Application.Quit();
                    }
                    if (buttonPressed.id == "menu")
                    {
                        Singleton<AudioManager>.Instance.Play(hurryClip);
                        Application.LoadLevel("Menu");
                    }
                    if (buttonPressed.id == "achi")
                    {
                        Application.LoadLevel("Achi");
                    }
                }
            }
        }
    }

    private float Hour;
    private float Minute;
    /// <summary>
    /// Seconds becomes exactly 0 only through the out-of-minutes branch below, never by counting
    /// down. Stop relies on that exact value, and once it is reached the clock stands still, so the
    /// loss is handled once.
    /// </summary>
    private void Clock()
    {
        if (Minutes == 0 && Seconds == 0) return;
        // Example: with Minutes 1, Seconds falls to -0.01, so the next frame sets Seconds 59 and
        // Minutes 0; when it runs down again with Minutes 0, both become 0.
        if (Seconds <= 0)
        {
            Seconds = 59;
            if (Minutes >= 1)
            {
                Minutes--;
            }
            else
            {
                Minutes = 0;
                Seconds = 0;
                GameObject.Find("TimerText").guiText.text = Minutes.ToString("f0") + " : " + Seconds.ToString("f0") + "";
            }
        }
        else
            Seconds -= Time.deltaTime;


        // ToString("f0") rounds, so 9.6 seconds shows as 10.
        if (Mathf.Round(Seconds) <= 9)
        {
            GameObject.Find("TimerText").guiText.text = Minutes.ToString("f0") + " : " + Seconds.ToString("f0") + "";
        }
        else
        {
            GameObject.Find("TimerText").guiText.text = Minutes.ToString("f0") + " : " + Seconds.ToString("f0") + "";
        }
        // The timer turns red for the last ten seconds.
        if (Seconds < 10 && Minutes == 0)
        {
            GameObject.Find("TimerText").guiText.material.color = Color.red;
        }
        // Runs on every frame the clock is live, but acts only once Seconds is exactly 0.
        Stop();
    }
    void Stop()
    {
        if (Seconds == 0)
        {
            Debug.Log("Lose Clock!");
            // Each ball-tagged object is destroyed and an enemy prefab is spawned at this object's
            // position for each one, before the loss menu opens.
            GameObject[] objs = GameObject.FindGameObjectsWithTag("ball");
            for (int i = 0; i < objs.Length; i++)
            {
                Destroy(objs[i]);
                Instantiate(Resources.Load("enemy"), transform.position, transform.rotation);
            }
            loseCallback();
            return;
        }
    }

    public void LoadNextLevel()
    {
        // Advances the shared level counter, while the layout loaded below is chosen by the number
        // field.
        Singleton<Levels>.Instance.current++;

        // Clears the shooter and preview left from a previous round so only fresh ones exist.
        if (_next != null)
        {
            Destroy(_next.gameObject);
            _next = null;
        }
        if (_shooter != null)
        {
            Destroy(_shooter.gameObject);
            _shooter = null;
        }

        _newRoot = 0;
        // Rows are offset hexagonally, so centres sit sqrt(3) times the radius apart vertically,
        // plus a radius above and below. Example: 12 rows of radius 1 give a height of 1.732 × 11
        // + 2 ≈ 21.05.
        float boundingWidth = G.cols * G.radius * 2.0f;
        float boundingHeight = Mathf.Sqrt(3) * (G.rows - 1) * G.radius + 2.0f * G.radius;
        _boundRect = new LBRect(-boundingWidth / 2.0f, -boundingHeight / 2.0f, boundingWidth, boundingHeight);

        iTween.Stop(compressor);
        // The compressor starts flush with the board top at level 0, and any shake from the last
        // round is stopped.
        compressor.transform.position = new Vector3(0.0f, _boundRect.top, -1.0f);
        _compressorLevel = 0;

        Singleton<Levels>.Instance.Load();
        LevelData data = Singleton<Levels>.Instance.GetLevel(number);
        _grid.Reset();
        if (data != null)
        {
            for (int row = 0; row < G.rows; ++row)
            {
                for (int col = 0; col < G.cols; ++col)
                {
                    // '-' marks an empty cell; any other character names a bubble colour.
                    char c = data.data[row, col];
                    if (c != '-')
                    {
                        Bubble b = 
                            GetOneBubbleAtPosition(
                                Misc.IndexToPosition(_boundRect, new Index(row, col), -1.0f), 
                                Bubble.CharToType(c));
                        _grid.Set(row, col, b);
                    }
                }
            }
        }

        LoadShooterBubble();
    }

    /// <summary>
    /// Example: 90° gives dx 0 and dy 1, straight up; 45° gives about 0.707 for both.
    /// </summary>
    void StartFire()
    {
        _fired = true;
        _dx = Mathf.Cos(_shootingAngle * Mathf.Deg2Rad);
        _dy = Mathf.Sin(_shootingAngle * Mathf.Deg2Rad);

        Singleton<AudioManager>.Instance.Play(launchClip);
    }

    /// <summary>
    /// Reports a hit as soon as any occupied cell lies within contact distance of the given point.
    /// </summary>
    bool IsCollidingOthers(Vector3 shooterPosition, float epsilon)
    {
        // check the first index of any non-empty bubbles, can be improved by available bubbles on board
        for (int row = G.rows - 1; row >= 0; --row)
        {
            for (int col = 0; col < G.cols; ++col)
            {
                Bubble b = _grid.Get(row, col);
                if (b != null)
                {
                    Vector3 position = b.transform.position;
                    if (IsCloseEnough(shooterPosition, position, epsilon))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    void ParkBubble(Vector3 currentPosition)
    {
        // Snaps the flight position to the nearest grid cell and its centre.
        Index index = Misc.PositionToIndex(_boundRect, currentPosition);
        Vector3 position = Misc.IndexToPosition(_boundRect, index, -1.0f);
        // An occupied target is logged and the method returns without placing the bubble.
        if (_grid.Get(index) != null)
        {
			D.log("The index ({0}, {1}) should be null, got from position ({2}, {3}).", index.row, index.col, currentPosition.x, currentPosition.y);
			return;
		}

        // A cell pushed to or past the bottom row by compression ends the round.
        if (index.row + _compressorLevel >= G.rows)
        {
            loseCallback();
            return;
        }
        _shooter.transform.position = position;

        _grid.Set(index, _shooter);
        // Chains are removed first so the unlink search sees the cleared cells and drops whatever
        // they held up.
        OnChain(index);
        OnUnlink(index);

        // With timeBeforeNewRoot 3, the second park starts a looping shake as a warning, the third
        // does nothing, and the fourth resets the count and lowers the board one row.
        ++_newRoot;
        if (_newRoot == timeBeforeNewRoot - 1)
        {
            iTween.ShakePosition(compressor, 
                                 iTween.Hash("x", 5.0f,
                                             "y", 5.0f,
                                             "time", 1.0f,
                                             "looptype", "loop"
                                             )
                                 );
        }
        else if (_newRoot > timeBeforeNewRoot)
        {
            _newRoot = 0;

            Singleton<AudioManager>.Instance.Play(newRootSoloClip);

            iTween.Stop(compressor);
            // One hex row height; the board rect and every bubble position are recalculated to
            // match.
            float dy = Mathf.Sqrt(3) * G.radius;
            compressor.transform.MoveBy(0, -dy, 0);
            ++_compressorLevel;

            _boundRect.top -= dy;
            _grid.Recalculate(_boundRect);
        }

        LoadShooterBubble();
    }

    /// <summary>
    /// Each bubble gets a FallEffect and leaves the grid, earning 10 points; a group of exactly 4
    /// to 9, or of 10 and more, earns a bonus on top. Example: 5 bubbles give 50 plus 50, so 100.
    /// </summary>
    void RemoveBubbles(List<Index> bubbles, RemoveType type)
    {
        for (int i = 0; i < bubbles.Count; ++i)
        {
            Bubble b = _grid.Get(bubbles[i]);
            if (type == RemoveType.UnlinkRemoval)
            {
                FallEffect effect = b.gameObject.AddComponent<FallEffect>();
                effect.Remove();
            }
            else
            {
                FallEffect effect = b.gameObject.AddComponent<FallEffect>();
                effect.Remove();
            }
            _grid.Remove(bubbles[i]);

            score = score + 10;
        }
        if (bubbles.Count == 4)
        {
            score = score + scorecombo4;
            Debug.Log("Score Combo 4");
            Instantiate(Resources.Load("+40 Bonus"), transform.position, transform.rotation);
        }
        if (bubbles.Count == 5)
        {
            score = score + scorecombo5;
            Debug.Log("Score Combo 5");
            Instantiate(Resources.Load("+50 Bonus"), transform.position, transform.rotation);
        }
        if (bubbles.Count == 6)
        {
            score = score + scorecombo6;
            Debug.Log("Score Combo 6");
            Instantiate(Resources.Load("+160 Bonus"), transform.position, transform.rotation);
        }
        if (bubbles.Count == 7)
        {
            score = score + scorecombo7;
            Debug.Log("Score Combo 7");
            Instantiate(Resources.Load("+200 Bonus"), transform.position, transform.rotation);
        }
        if (bubbles.Count == 8)
        {
            score = score + scorecombo8;
            Debug.Log("Score Combo 8");
            Instantiate(Resources.Load("+300 Bonus"), transform.position, transform.rotation);
        }
        if (bubbles.Count == 9)
        {
            score = score + scorecombo9;
            Debug.Log("Score Combo 9");
            Instantiate(Resources.Load("+500 Bonus"), transform.position, transform.rotation);
        }
        if (bubbles.Count >= 10)
        {
            score = score + scorecombo10;
            Debug.Log("Score Combo 10");
            Instantiate(Resources.Load("+1000 Bonus"), transform.position, transform.rotation);
        }
        // Runs even for an empty list, so the score text is refreshed after every park.
        UpdateScore();
    }

    void UpdateScore()
    {
        scoretext.text = "Score : " + score;
        // Tracked in memory only; winCallback writes it to PlayerPrefs.
        if (score > HighScore)
        {
            HighScore = score;
        }
        // Report Achievement
        if (score >= 5000 && !_checkscore5000)
        {
            _checkscore5000 = true;
            SA_Singleton<GooglePlayManager>.instance.reportAchievementById("YOUR_ACHIEVEMENT_ID_5000");
            print("get 5000 score");
        }
        if (score >= 10000 && !_checkscore10000)
        {
            _checkscore10000 = true;
            SA_Singleton<GooglePlayManager>.instance.reportAchievementById("YOUR_ACHIEVEMENT_ID_10000");
            print("get 10000 score");
        }
    }

    private int scorecombo4 = 40;
    private int scorecombo5 = 50;
    private int scorecombo6 = 160;
    private int scorecombo7 = 200;
    private int scorecombo8 = 300;
    private int scorecombo9 = 500;
    private int scorecombo10 = 1000;

    /// <summary>
    /// Breadth-first search from startIndex across neighbours of the shooter's colour, so it must
    /// run after the shooter is placed there. The start cell is always in the result, so the count
    /// includes the shot.
    /// </summary>
    List<Index> GetChain(Index startIndex)
    {
        Bubble.Type t = _shooter.type;

        List<Index> newBubbles = new List<Index>();
        ClearVisitedList();

        List<Index> queue = new List<Index>();
        queue.Add(startIndex);
        _visited[startIndex.row, startIndex.col] = true;

        while (queue.Count != 0)
        {
            // Taking from the front makes the list a FIFO queue, and visited is set on enqueue so
            // no cell is added twice.
            Index top = queue[0];
            queue.RemoveAt(0);
            newBubbles.Add(top);

            Index[] allNeighbours = Misc.GetNeighbours(top);
            foreach (Index next in allNeighbours)
            {
                if (InNewChain(next, t))
                {
                    queue.Add(next);
                    _visited[next.row, next.col] = true;
                }
            }
        }

        return newBubbles;
    }

    void ClearVisitedList()
    {
        for (int row = 0; row < G.rows; ++row)
        {
            for (int col = 0; col < G.cols; ++col)
            {
                _visited[row, col] = false;
            }
        }
    }

    /// <summary>
    /// Marks everything reachable from occupied top-row cells through occupied neighbours, then
    /// returns every occupied cell left unmarked, which is what must fall.
    /// </summary>
    List<Index> GetUnlinked()
    {
        List<Index> unlinkBubbles = new List<Index>();

        ClearVisitedList();
        for (int col = 0; col < G.cols; ++col)
        {
            if (_grid.Get(0, col) != null)
            {
                unlinkBubbles.Add(new Index(0, col));
                _visited[0, col] = true;
            }
        }

        // The seed list doubles as the queue and is emptied by the search.
        while (unlinkBubbles.Count != 0)
        {
            Index top = unlinkBubbles[0];
            unlinkBubbles.RemoveAt(0);

            Index[] allNeighbours = Misc.GetNeighbours(top);
            foreach (Index neighbour in allNeighbours)
            {
                if (IsIndexValid(neighbour) && !_visited[neighbour.row, neighbour.col] && _grid.Get(neighbour) != null)
                {
                    unlinkBubbles.Add(neighbour);
                    _visited[neighbour.row, neighbour.col] = true;
                }
            }
        }

        List<Index> fallDownBubbles = new List<Index>();
        for (int row = 0; row < G.rows; ++row)
        {
            for (int col = 0; col < G.cols; ++col)
            {
                if (_grid.Get(row, col) != null && !_visited[row, col])
                {
                    fallDownBubbles.Add(new Index(row, col));
                }
            }
        }

        return fallDownBubbles;
    }

    bool IsIndexValid(Index index)
    {
        return index.row >= 0 && index.row < G.rows && index.col >= 0 && index.col < G.cols;
    }

    /// <summary>
    /// Type None matches nothing, so an uncoloured bubble starts no chain.
    /// </summary>
    bool InNewChain(Index next, Bubble.Type type)
    {
        if (IsIndexValid(next) && !_visited[next.row, next.col] 
            && _grid.Get(next) != null)
        {
            Bubble b = _grid.Get(next);
            if (type != Bubble.Type.None && b.type == type)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Places the cannon below the board: the height uses rows minus 2, then the centre drops a
    /// radius and 5 more units. Example: 12 rows of radius 1 give height 1.732 × 10 + 2 ≈ 19.32, so
    /// y ≈ -9.66 - 1 - 5 = -15.66.
    /// </summary>
    Vector3 GetShooterPosition()
    {
        float boundingHeight = Mathf.Sqrt(3) * (G.rows - 2) * G.radius + 2.0f * G.radius;
        return new Vector3(0, -boundingHeight / 2.0f - G.radius - 5, -1.0f);
    }
    /// <summary>
    /// The preview sits 5.2 radii left of the cannon and half a radius lower.
    /// </summary>
    Vector3 GetNextPosition()
    {
        Vector3 pos = GetShooterPosition();
        pos.x -= G.radius * 2.0f * 2.6f;
        pos.y -= G.radius / 2.0f;
        return pos;
    }
    /// <summary>
    /// Once the grid is empty it only re-enables aiming. Otherwise the shooter copies the preview's
    /// colour and a new preview is drawn at random; the first call creates a preview before that.
    /// </summary>
    public void LoadShooterBubble()
    {
        if (_grid.Count > 0)
        {
            if (_next == null)
            {
                _next = GetOneBubbleAtPosition(GetNextPosition());
                _next.transform.localScale = new Vector3(0.8f, 0.8f, 1f); 
            }
            _shooter = GetOneBubbleAtPosition(GetShooterPosition(), _next.type);

            Destroy(_next.gameObject);
            _next = GetOneBubbleAtPosition(GetNextPosition());
            _next.transform.localScale = new Vector3(0.8f, 0.8f, 1f); 
        }
        _fired = false;
    }

    /// <summary>
    /// Type None draws a colour via Bubble.GetRandomColorFromList from the grid's unique types.
    /// </summary>
    Bubble GetOneBubbleAtPosition(Vector3 position, Bubble.Type type = Bubble.Type.None)
    {
        GameObject gameObject = Instantiate(ball, position, Quaternion.identity) as GameObject;
        if (type == Bubble.Type.None)
        {
            type = Bubble.GetRandomColorFromList(_grid.GetAllUniqueTypes());
        }

        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = getBubbleSprite(type);
        Bubble b = gameObject.GetComponent<Bubble>();
        b.type = type;

        return b;
    }

	/// <summary>
	/// Types outside Color1 to Color8 get no sprite.
	/// </summary>
	Sprite getBubbleSprite(Bubble.Type type)
	{
		switch (type)
		{
			case Bubble.Type.Color1: return _bubble_1;
			case Bubble.Type.Color2: return _bubble_2;
			case Bubble.Type.Color3: return _bubble_3;
			case Bubble.Type.Color4: return _bubble_4;
			case Bubble.Type.Color5: return _bubble_5;
			case Bubble.Type.Color6: return _bubble_6;
			case Bubble.Type.Color7: return _bubble_7;
			case Bubble.Type.Color8: return _bubble_8;
			default: return null;
		}
	}
	
    /// <summary>
    /// Advances one step, resolves walls and contacts, and returns the new position, the direction
    /// and whether the bubble has come to rest.
    /// </summary>
    private ParkingStateInfo IsFinalParkingIndex(float speed, float epsilon, float x, float y, float dx, float dy,
                                                 bool playSound = false)
    {
        // Check boundary
        bool final = false;

        float lastX = x;
        float lastY = y;

        x += dx * speed;
        y += dy * speed;

        // Check board limit horizontally
        if (x < _boundRect.left + G.radius)
        {
            x = _boundRect.left + G.radius;
            dx *= -1;

            if (playSound) Singleton<AudioManager>.Instance.Play(reboundClip);
        }
        if (x > _boundRect.right - G.radius)
        {
            x = _boundRect.right - G.radius;
            dx *= -1;

            if (playSound) Singleton<AudioManager>.Instance.Play(reboundClip);
        }

        // Check board limit vertically
        if (y > _boundRect.top - G.radius)
        {
            y = _boundRect.top - G.radius;
            final = true;
        }

        if (!final && IsCollidingOthers(new Vector3(x, y), epsilon))
        {
            final = true;
        }

        if (final)
        {
            Index index = Misc.PositionToIndex(_boundRect, new Vector3(x, y));

            // Bug fix: collides with others on the last row, which will result in the final position to not being available,
            // so the round is lost here and the shot does not park.
            if (index.row + _compressorLevel == G.rows)
            {
                loseCallback();
                // Returning not final keeps Update from parking the bubble after the loss.
                return new ParkingStateInfo(false, x, y, dx, dy);
            }

            // If the snapped cell is taken, walk back along the path in steps of twice the
            // direction vector until clear of bubbles or back at the previous position, then snap
            // to that cell's centre.
            if (_grid.Get(index) != null)
            {
                while (!Mathf.Approximately(x, lastX) || !Mathf.Approximately(y, lastY))
                {
                    x -= dx * 2.0f;
                    y -= dy * 2.0f;

                    if (!IsCollidingOthers(new Vector3(x, y), epsilon)) break;
                }

                index = Misc.PositionToIndex(_boundRect, new Vector3(x, y));
                Vector3 pos = Misc.IndexToPosition(_boundRect, index, -1);
                x = pos.x;
                y = pos.y;
            }
        }
        return new ParkingStateInfo(final, x, y, dx, dy);
    }

    /// <summary>
    /// Compares the squared distance with the squared contact distance, avoiding a square root.
    /// Example: radius 1 and epsilon 0.82 count centres within 1.64 as touching.
    /// </summary>
    bool IsCloseEnough(Vector3 pos1, Vector3 pos2, float collisionEpsilon)
    {
        float dx = pos1.x - pos2.x;
        float dy = pos1.y - pos2.y;
        return dx * dx + dy * dy <= (2.0f * G.radius * collisionEpsilon) * (2.0f * G.radius * collisionEpsilon);
    }

    // Nhấn và giữ đổi hướng bóng
    public void HandleTouchBegan(Finger f)
    {
        HandleTouchMoved(f);
    }
    public void HandleTouchMoved(Finger f)
    {
        // Touches below the barrel leave the aim unchanged.
        Vector3 worldPosition = Camera.main.ScreenToWorldPoint(new Vector3(f.x, f.y));
        Vector3 barrelPos = GetShooterPosition();
        if (worldPosition.y >= barrelPos.y)
        {
            _shootingAngle = Mathf.Atan2(worldPosition.y - barrelPos.y, worldPosition.x - barrelPos.x) * Mathf.Rad2Deg;
            // Clamped to stay at least shootingMinAngle from either horizontal.
            _shootingAngle = Mathf.Clamp(_shootingAngle, 0 + G.shootingMinAngle, 180 - G.shootingMinAngle);
            // Subtracting 90 leaves the cannon unrotated for a straight-up shot.
            cannon.transform.rotation = Quaternion.Euler(0, 0, _shootingAngle - 90);
        }
    }
    public void HandleTouchCanceled(Finger f)
    {
    }

    /// <summary>
    /// Releasing the touch fires in the current aim, even without a drag.
    /// </summary>
    public void HandleTouchEnded(Finger f)
    {
        StartFire();
    }

    public void OnChain(Index index)
    {
        List<Index> bubbles = GetChain(index);
        // Three or more of one colour, the shot included, pop; otherwise the bubble just sticks.
        if (bubbles.Count >= 3)
        {
            RemoveBubbles(bubbles, RemoveType.ChainRemoval);

            Singleton<AudioManager>.Instance.Play(destroyGroupClip);
        }
        else
        {
            Singleton<AudioManager>.Instance.Play(stickClip);
        }
    }
    private void OnUnlink(Index index)
    {
        // index is not used; the search always starts from the top row.
        List<Index> fallDownBubbles = GetUnlinked();
        RemoveBubbles(fallDownBubbles, RemoveType.UnlinkRemoval);
    }

    void WinOrLose()
    {
        // A board cleared before the clock stops wins.
        if (_grid.Count == 0 && Seconds != 0)
        {
            ShowBanner();
            Debug.Log("Win1");
            winCallback();
            CheckStar();
            return;
        }
        // MaxRow plus compression reaching the row count means the bubbles have reached the
        // bottom.
        if (_grid.MaxRow + _compressorLevel >= G.rows)
        {
            ShowBanner();
            loseCallback();
			return;
		}
    }

    /// <summary>
    /// The three score tests are separate ifs, so more than one can run. At 1000 or more stars 1
    /// and 2 are set, below 1000 star 1, and a score at or above HighScore adds star 3; this method
    /// only sets flags to true.
    /// </summary>
    void CheckStar()
    {
        if (score >= HighScore)
        {
            print("3 Sao");
            Star1.SetActive(true);
            Star2.SetActive(true);
            Star3.SetActive(true);
            EarnStar("star_1");
            EarnStar("star_2");
            EarnStar("star_3");
            MarkLevelCompleted();
        }
        if (score >= 1000)
        {
            print("2 sao");
            Star1.SetActive(true);
            Star2.SetActive(true);

            EarnStar("star_1");
            EarnStar("star_2");
            MarkLevelCompleted();
        }
        if (score < 1000)
        {
            print("1 sao");
            Star1.SetActive(true);
            EarnStar("star_1");
            MarkLevelCompleted();
        }
    }

    /// <summary>
    /// Stores the flag for the current MadLevel level in the player profile.
    /// </summary>
    private void EarnStar(string name)
    {
        MadLevelProfile.SetLevelBoolean(MadLevel.currentLevelName, name, true);
    }
    void MarkLevelCompleted()
    {
        MadLevelProfile.SetCompleted(MadLevel.currentLevelName, true);
        completed = true; // hoàn thành cấp bậc
    }
    bool completed;
    /// <summary>
    /// Shows the win menu, saves the high score and rechecks the network so the final score can be
    /// submitted once a ping answers.
    /// </summary>
    void winCallback()
    {
        Debug.Log("Win");
        MenuWin.SetActive(true);
        StartCoroutine (DungGame());
        PlayerPrefs.SetInt("HighScore", HighScore);
        CheckNetwork();
    }
    /// <summary>
    /// Time keeps running for two seconds before the freeze, and HighScore is not saved here.
    /// </summary>
    void loseCallback()
    {
        StartCoroutine (DungGame());
        Debug.Log("Lose Lv");
        MenuLose.SetActive(true);
        // The score is reset on a loss, and a shot in flight stops.
        score = 0;
        _fired = false;
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the freeze lands two game seconds after the call; Start
    /// sets the scale back to 1.
    /// </summary>
    private IEnumerator DungGame()
    {
        yield return new WaitForSeconds(2.0f);
        Time.timeScale = 0;
    }
}
