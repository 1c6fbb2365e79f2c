/*
 * Runs one round-based wheel-betting screen in Unity. It keeps a local balance and a list of
 * per-number bets, posts those bets and other requests to a web backend, counts down each draw,
 * and spins a wheel object to the drawn number. Awake loads the stored user, wires the buttons and
 * starts a login check that repeats every 7 seconds. Start fetches the balance and past results,
 * then joins two socket rooms. Round updates arrive either through the public methods changeTimer,
 * nowGameStart and updateResult, or through the getDrawTime → startTimer → getRewinRes chain; both
 * paths end in spinWheel, which refreshes the history and the win amount. Every request replaces
 * the shared wWWForm field, and the round state (point, playGame, bet lists, slote_id, predNum,
 * bonus) is shared across all of them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Collections.Generic;
using Newtonsoft.Json;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class GreenChakriManager : MonoBehaviour
{

    /// <summary>
    /// Holds the first instance whose Awake runs; a later instance does not replace it, but it
    /// still runs its own setup.
    /// </summary>
    public static GreenChakriManager gm;
    [Header("VARIABLES")]
    [SerializeField] public int spinSpeed = 50;
    [SerializeField] public int rollTime = 30;
    [SerializeField] public bool spinStop = true;
    [SerializeField] public bool spinSpeedDown = true;
    [SerializeField] public int selectedValue = 2;
    /// <summary>
    /// Sent as the gm_id field in every backend request in this class and stamped on each
    /// PlayModel.
    /// </summary>
    [SerializeField] public string gm_id = "9";
    /// <summary>
    /// Room name joined by joinGameRoom and left by leaveGameRoom over the socket.
    /// </summary>
    [SerializeField] public string roomId = "GreenChakri";
    /// <summary>
    /// Number of equal wheel sectors; Awake divides 360 by it, so 10 gives 36 degrees per result.
    /// </summary>
    [SerializeField] public int noOfResults = 10;
    [SerializeField] public bool isTimetoStop = false;
    [SerializeField] public bool isTimeForResult = false;
    /// <summary>
    /// Drawn result number; spinWheel multiplies it by the sector angle and checkWinLocal compares
    /// its text with playedList.
    /// </summary>
    [SerializeField] public int predNum;
    /// <summary>
    /// Either the server's bonus value or "" when the server sent "0"; spinWheel picks the bonus
    /// sprite from it.
    /// </summary>
    [SerializeField] public string bonus;
    /// <summary>
    /// Starts at 640x480, but Awake overwrites both sizes with the main display's system
    /// resolution.
    /// </summary>
    [SerializeField] public int screenSizeWidth = 640;
    [SerializeField] public int screenSizeHeight = 480;
    /// <summary>
    /// Replaced by the integer the server returns in getStopTimers.
    /// </summary>
    [SerializeField] public int StopTimerSec = 10;
    [SerializeField] public bool isFirstTime = true;
    [SerializeField] public bool isFirsTime = true;
    [SerializeField] public bool isGameStart = false;
    [SerializeField] public bool isRemovePlat = false;



    /// <summary>
    /// Local balance. It drops when a bet is added, rises when a bet is removed, and is overwritten
    /// by the server value whenever getUserInfo succeeds.
    /// </summary>
    [SerializeField] public int point;
    /// <summary>
    /// Total staked in the current round, shown in totalPlayText; nowGameStart resets it to 0.
    /// </summary>
    [SerializeField] public int playGame;
    /// <summary>
    /// Current draw slot id; it is sent with the claim, win and result requests and stamped on each
    /// bet.
    /// </summary>
    [SerializeField] public string slote_id;
    [SerializeField] public bool isTimerStart;
    [SerializeField] public int playCount;
    /// <summary>
    /// Seconds the spin animation lasts; spinWheel feeds currentTime / timeRotate to the curve.
    /// </summary>
    [SerializeField] public float timeRotate;
    /// <summary>
    /// Whole turns the wheel makes before landing on the result sector.
    /// </summary>
    [SerializeField] public float noCircleRotate;
    [SerializeField] private const float CIRCLE = 360f;
    [SerializeField] private float angleOfOneResult;
    /// <summary>
    /// Time elapsed in the running spin, reset to 0 at the start of each spinWheel.
    /// </summary>
    [SerializeField] private float currentTime;

    /// <summary>
    /// Makes the wheel snap to the latest result only on the first successful getResults; later
    /// calls leave the rotation to spinWheel.
    /// </summary>
    [SerializeField] public bool isLastRecordUpdate = false;
    /// <summary>
    /// Accumulates the points removed through removeInPlayedList(string, string).
    /// </summary>
    [SerializeField] public int totalPlayCount = 0;
    /// <summary>
    /// When empty, addPlayedListForPlay fills it with a random 9-digit number; this class never
    /// sets it back to empty.
    /// </summary>
    [SerializeField] public string barcode;
    [SerializeField] public string draw_time;
    [SerializeField] public string draw_date;
    [SerializeField] public bool isPlayedGame = false;

    [Header("TEXT")]
    [SerializeField] public TMP_Text totalPlayText;
    [SerializeField] public TMP_Text totalWinText;
    [SerializeField] public TMP_Text betInfoText;
    [SerializeField] public TMP_Text timerText;
    [SerializeField] public TMP_Text gameIdText;
    [SerializeField] public TMP_Text useridText;
    [SerializeField] public TMP_Text balanceText;
    [SerializeField] public TMP_Text message;

    [Header("BUTTONS")]
    [SerializeField] public Button btnClose;
    [SerializeField] public Button btnInfo;
    [SerializeField] public Button btnClaim;
    [SerializeField] public Button btnBetOk;

    [Header("GAMEOBJECT")]
    [SerializeField] public GameObject SpinObj;
    [SerializeField] public GameObject resultHolders;
    [SerializeField] public GameObject ResBox;
    [SerializeField] public GameObject timerLight;
    [SerializeField] public GameObject gameSpinBonusImage;
    [SerializeField] public GameObject gameSpinAnimationImage;
    [SerializeField] public GameObject spinWheelAnimation;
    [SerializeField] public GameObject titleBgs;

    [Header("LIST")]
    [SerializeField] public List<GameObject> chipButtons;
    [SerializeField] public List<GameObject> buttonList;
    /// <summary>
    /// Numbers bet on this round. addInPlayedList keeps each value once and moves a repeated one to
    /// the end.
    /// </summary>
    [SerializeField] public List<string> playedList;
    /// <summary>
    /// Angle strings indexed by result number; getResults parses the entry for the latest result to
    /// place the wheel.
    /// </summary>
    [SerializeField] public List<string> spingAngle;
    /// <summary>
    /// One PlayModel per predicted number, holding the summed stake as a string; playGameNow
    /// serializes the whole list.
    /// </summary>
    [SerializeField] public List<PlayModel> playedGameList;
    [SerializeField] public List<Sprite> bonusImages;

    [Header("OTHERS")]
    [SerializeField] public Coroutine spinWheelCorutine;
    [SerializeField] public GameSocket gameSocketf;
    [SerializeField] public LocalStorage localStorage;
    [SerializeField] public Variables variables;
    /// <summary>
    /// Shared form; every request coroutine replaces it with a new WWWForm before filling it.
    /// </summary>
    [SerializeField] public WWWForm wWWForm;
    [SerializeField] public Coroutine timerstartrutime;
    /// <summary>
    /// Maps spin progress from 0 to 1 onto the fraction of the total rotation already done.
    /// </summary>
    [SerializeField] public AnimationCurve curve;

    [Header("SPRITES")]
    [SerializeField] public Sprite twoEx;
    [SerializeField] public Sprite fourEx;

    [Header("ANIMATOR")]
    [SerializeField] public Animator spinAnimator;

    public Coroutine spinRutine;
    public Coroutine getResultRutine;
    public Coroutine getUserInfoRutine;


    /// <summary>
    /// The order matters: localStorage must exist before getUsers is read. Buttons are wired before
    /// the 7-second login check begins, and the sector angle is fixed here from noOfResults.
    /// </summary>
    private void Awake()
    {
        if (gm == null)
        {
            gm = this;
        }

        int screenWidth = Screen.width;
        int screenHeight = Screen.height;

        print("Screen Width: " + screenWidth);
        print("Screen Height: " + screenHeight);

        print("Screen Resultion: " + screenWidth.ToString() + "x" + screenHeight.ToString());

        ScreenSetup(screenWidth, screenHeight);
        playedList = new List<string>();
        // Keeps the device screen from dimming while this scene runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        wWWForm = new WWWForm();
        localStorage = new LocalStorage();
        variables = new Variables();
        betInfoText.text = "";
        PlayerModel user = localStorage.getUsers();
        // int.Parse throws if the stored point value is not an integer, which stops the rest of
        // Awake.
        point = int.Parse(user.point);
        useridText.text = "FUN" + user.userid;
        
        balanceText.text = point.ToString();
        btnClose.onClick.AddListener(closeClicked);
        btnClaim.onClick.AddListener(btnClaimClicked);
        btnBetOk.onClick.AddListener(btnBetOkClicked);
        btnInfo.onClick.AddListener(btnInfoClicked);
        // Computed only once, so changing noOfResults after Awake does not change the sector size.
        angleOfOneResult = CIRCLE / noOfResults;
        screenSizeWidth = Display.main.systemWidth;
        screenSizeHeight = Display.main.systemHeight;
        print("Height:" + screenSizeHeight.ToString() + " Widh:" + screenSizeWidth.ToString());

        // Calls startCheckUserExist by name right away and then every 7 seconds.
        InvokeRepeating("startCheckUserExist", 0f, 7f);
    }

    /// <summary>
    /// Background root that ScreenSetup rescales.
    /// </summary>
    public GameObject BGS;
    /// <summary>
    /// Matches exact width and height pairs only. Any resolution not listed keeps the current
    /// scale; for example, 2960x1440 stretches x by 1.08 and shrinks y to 0.94.
    /// </summary>
    public void ScreenSetup(int screenWidth, int screenHeight)
    {
        if (screenWidth == 2560 && screenHeight == 1440)
        {
            BGS.transform.localScale = new Vector3(1, 1, 1);
        }
        else if (screenWidth == 2960 && screenHeight == 1440)
        {
            BGS.transform.localScale = new Vector3(1.08f, 0.94f, 1f);
        }
        else if (screenWidth == 2160 && screenHeight == 1080)
        {
            BGS.transform.localScale = new Vector3(1.06f, 0.95f, 1f);
        }
        else if (screenWidth == 1920 && screenHeight == 1080)
        {
            BGS.transform.localScale = new Vector3(1, 1, 1);
        }
        else if (screenWidth == 1600 && screenHeight == 720)
        {
            BGS.transform.localScale = new Vector3(1.12f, 0.9f, 1f);
        }
        else if (screenWidth == 1280 && screenHeight == 720)
        {
            BGS.transform.localScale = new Vector3(1, 1, 1);
        }
        else if (screenWidth == 2408 && screenHeight == 1080)
        {
            BGS.transform.localScale = new Vector3(1.12f, 0.89f, 1f);
        }
    }

    /// <summary>
    /// Clears every local bet on this screen through playClearInfo; nothing is sent to the server.
    /// </summary>
    private void btnInfoClicked()
    {
        playClearInfo();
    }
    
    

    /// <summary>
    /// Sets isRemovePlat and removes the glow from every chip button.
    /// </summary>
    private void repeatClicked()
    {
        SoundManager.sm.playSound(0);
        isRemovePlat = true;
        for (int i = 0; i < chipButtons.Count; i++)
        {
            chipButtons[i].transform.GetComponent<GChipButton>().removeGlow();
        }
    }

    /// <summary>
    /// Asks every number button to apply its own doubling through playDouble.
    /// </summary>
    private void doubleClicked()
    {
        SoundManager.sm.playSound(0);
        // double value

        for (int i = 0; i < buttonList.Count; i++)
        {
            buttonList[i].transform.GetComponent<GNumberButton>().playDouble();
        }

    }

    /// <summary>
    /// Stores the "yes" net message in a fresh LocalStorage before moving to the Dashboard scene.
    /// </summary>
    public void openInternetPoup()
    {
        localStorage = new LocalStorage();
        localStorage.saveNetMessage("yes");
        SceneManager.LoadScene("Dashboard");
    }
    
    IEnumerator closeInternetPopup()
    {
        yield return new WaitForSeconds(3f);
        
    }

    private void btnPopupBetOkClicked()
    {
       
    }

    /// <summary>
    /// Sends the whole pending bet list in one request.
    /// </summary>
    private void btnBetOkClicked()
    {
        StartCoroutine(playGameNow());
    }

    private void btnClaimClicked()
    {
        btnAllClaimClicked();
    }

    /// <summary>
    /// Plays the close sound, then leaves through closeGame after a 1 second delay.
    /// </summary>
    private void closeClicked()
    {
        SoundManager.sm.playSound(11);
        StartCoroutine(closeGame());
    }

    /// <summary>
    /// Leaves the socket room before the Dashboard scene loads and this object is destroyed.
    /// </summary>
    IEnumerator closeGame()
    {
        yield return new WaitForSeconds(1f);
        leaveGameRoom();
        SceneManager.LoadScene("Dashboard");
    }

    /// <summary>
    /// Undoes part of a bet: lowers the round total, refunds the points to the balance and reduces
    /// the matching PlayModel. For example, playGame 50 and point 950, removing 10 from "3", give
    /// 40 and 960. playedList is left as is.
    /// </summary>
    public void nowRemovePlayGame(int value ,string pred)
    {
        playGame -= value;
        totalPlayText.text = playGame.ToString();

        point += value;
        balanceText.text = point.ToString();

        removeInPlayedList(pred, value.ToString());
    }

    /// <summary>
    /// Raises the round total and records the number. The balance itself is deducted and redrawn
    /// inside addPlayedListForPlay.
    /// </summary>
    public void nowPlayGame(int value , string pred)
    {
        playGame += value;
        totalPlayText.text = playGame.ToString();
        addInPlayedList(pred);
        addPlayedListForPlay(pred, value.ToString());
    }

    /// <summary>
    /// Drops any earlier copy of pred before appending it, so the number ends up last in the list.
    /// </summary>
    public void addInPlayedList(string pred)
    {
        for (int k = 0; k < playedList.Count; k++)
        {
            if (playedList[k] == pred)
            {
                playedList.RemoveAt(k);
            }
        }

        playedList.Add(pred);
    }

    /// <summary>
    /// For each entry with the same pred, subtracts points. If the remainder is 0 or less, the
    /// entry is removed; otherwise its fields are restamped with the new amount and the current
    /// time. For example, "30" minus "10" leaves "20", while "30" minus "30" removes the entry.
    /// </summary>
    public void removeInPlayedList(string pred , string points)
    {
        System.DateTime currentDateAndTime = System.DateTime.Now;
        string currentDate = currentDateAndTime.ToString("yyyy-MM-dd");
        string currentTime = currentDateAndTime.ToString("HH:mm:ss");
        PlayerModel user = localStorage.getUsers();
        for (int j = 0; j < playedGameList.Count; j++)
        {
            if (playedGameList[j].pred_game == pred)
            {
                // Counts the removed points whether or not the entry survives.
                totalPlayCount += int.Parse(points);
                int getInt = int.Parse(playedGameList[j].point) - int.Parse(points);
                if (getInt <= 0)
                {
                    playedGameList.RemoveAt(j);
                }
                else
                {
                    playedGameList[j].ur_id = barcode;
                    playedGameList[j].ur_id = user.ur_id;
                    playedGameList[j].gm_id = gm_id;
                    playedGameList[j].slote_id = slote_id;
                    playedGameList[j].pred_game = pred;
                    playedGameList[j].point = (int.Parse(playedGameList[j].point) - int.Parse(points)).ToString();
                    playedGameList[j].date = currentDate;
                    playedGameList[j].time = currentTime;
                    playedGameList[j].draw_date = draw_date;
                    playedGameList[j].draw_time = draw_time;
                }
            }
        }
    }

    /// <summary>
    /// Deducts points from the balance, gives barcode a value if it has none, then either adds to
    /// the existing entry for pred or appends a new PlayModel. Stakes are kept as strings and
    /// summed through int.Parse, so "20" plus "10" becomes "30".
    /// </summary>
    public void addPlayedListForPlay(string pred, string points)
    {
        System.DateTime currentDateAndTime = System.DateTime.Now;
        string currentDate = currentDateAndTime.ToString("yyyy-MM-dd");
        string currentTime = currentDateAndTime.ToString("HH:mm:ss");
        point -= int.Parse(points);
        PlayerModel user = localStorage.getUsers();


        int position = 0;
        bool isFound = false;
        if (barcode == "")
        {
            // The integer overload excludes the upper bound, so the result always has 9 digits.
            int number = Random.Range(111111111, 999999999);
            barcode = number.ToString();
        }


        // If several entries match, the last matching index is the one updated.
        for (int k = 0; k < playedGameList.Count; k++)
        {
            if (playedGameList[k].pred_game == pred)
            {
                isFound = true;
                position = k;
            }
        }

        if (isFound)
        {
            playedGameList[position].ur_id = barcode;
            playedGameList[position].ur_id = user.ur_id;
            playedGameList[position].gm_id = gm_id;
            playedGameList[position].slote_id = slote_id;
            playedGameList[position].pred_game = pred;
            playedGameList[position].point = (int.Parse(playedGameList[position].point) + int.Parse(points)).ToString();
            playedGameList[position].date = currentDate;
            playedGameList[position].time = currentTime;
            playedGameList[position].draw_date = draw_date;
            playedGameList[position].draw_time = draw_time;
        }
        else
        {
            PlayModel playModel = new PlayModel();
            playModel.barcode = barcode;
            playModel.ur_id = user.ur_id;
            playModel.gm_id = gm_id;
            playModel.slote_id = slote_id;
            playModel.pred_game = pred;
            playModel.point = points;
            playModel.date = currentDate;
            playModel.time = currentTime;
            playModel.draw_date = draw_date;
            playModel.draw_time = draw_time;
            playedGameList.Add(playModel);
        }

        balanceText.text = point.ToString();
    }

    /// <summary>
    /// Sums the stakes of every entry for display; the playGame field is left alone. It then
    /// refreshes the balance from the server, so right after playClearInfo it shows 0.
    /// </summary>
    public void resetCounter()
    {
        int total = 0;
        if (playedGameList.Count > 0)
        {
            for (int j = 0; j < playedGameList.Count; j++)
            {
                total += int.Parse(playedGameList[j].point);
            }
        }
        totalPlayText.text = total.ToString();
        StartCoroutine(getUserInfo());
    }

    /// <summary>
    /// Removes pred from both bet lists without touching point or playGame.
    /// </summary>
    public void removeInPlayedList(string pred)
    {
        for (int k = 0; k < playedList.Count; k++)
        {
            if (playedList[k] == pred)
            {
                playedList.RemoveAt(k);
            }
        }

        for (int k = 0; k < playedGameList.Count; k++)
        {
            if (playedGameList[k].pred_game == pred)
            {
                playedGameList.RemoveAt(k);
            }
        }
    }

    /// <summary>
    /// Plays the win sound once for each playedList entry equal to predNum's text. For example, 7
    /// matches "7" but not "07".
    /// </summary>
    public void checkWinLocal()
    {
        for (int k = 0; k < playedList.Count; k++)
        {
            if (playedList[k] == predNum.ToString())
            {
                SoundManager.sm.playSound(4);
            }

        }
    }

    /// <summary>
    /// Starts the balance and result requests side by side, then sets the chip selection and opens
    /// the socket.
    /// </summary>
    void Start()
    {
        StartCoroutine(getUserInfo());
        StartCoroutine(getResults());

        setSelectedButton();
        ConnectionSocket();
    }

    /// <summary>
    /// Creates a new GameSocket each call, connects it and joins both the roomId room and the
    /// GAME_NAME room.
    /// </summary>
    public void ConnectionSocket()
    {
        gameSocketf = new GameSocket();
        gameSocketf.ConnectSocket();
        joinGameRoom();
        joinGameRoom2();
    }


    /// <summary>
    /// Serializing and then parsing without a type turns RoomData into a generic JSON object, which
    /// EmitData then sends.
    /// </summary>
    public void joinGameRoom()
    {
        print("Join New Room");
        RoomData roomData = new RoomData();
        roomData.roomId = roomId;
        roomData.message = "join bingo game";
        var jsonObjectMessage = JsonConvert.SerializeObject(roomData);
        var jsonObject = JsonConvert.DeserializeObject(jsonObjectMessage);
        print(jsonObject);
        gameSocketf.EmitData("joinRoom", jsonObject);
    }

    /// <summary>
    /// Uses the same JSON round trip as joinGameRoom, with the leaveRoom event.
    /// </summary>
    public void leaveGameRoom()
    {
        RoomData roomData = new RoomData();
        roomData.roomId = roomId;
        roomData.message = "join 7 up 7 Down game";
        var jsonObjectMessage = JsonConvert.SerializeObject(roomData);
        var jsonObject = JsonConvert.DeserializeObject(jsonObjectMessage);
        gameSocketf.EmitData("leaveRoom", jsonObject);
    }

    public void setSelectedButton()
    {
        for (int j = 0; j < chipButtons.Count; j++)
        {
            chipButtons[j].transform.GetComponent<GChipButton>().setSelectedButton();
        }
    }

    /// <summary>
    /// Rotates SpinObj to the drawn sector over timeRotate, then shows the bonus image, checks the
    /// local win and reloads the history. For example, with 36 degrees per sector, noCircleRotate
    /// 5, predNum 3 and a start of 40: angleWant = -1800 + 108 - 40 = -1732. When the curve reaches
    /// 1, z = -1692, which is 108 degrees, so the wheel lands on sector 3 whatever the start angle
    /// was.
    /// </summary>
    IEnumerator spinWheel()
    {
        float starAngle = SpinObj.transform.eulerAngles.z;
        print("Angle Of Result:- " + angleOfOneResult.ToString());
        print("Start Angle:- " + starAngle.ToString());
        currentTime = 0;
        print(predNum);
        float angleWant = -(noCircleRotate * CIRCLE) + angleOfOneResult * predNum - starAngle;
        print("Want Angle:- " + angleWant.ToString());
        SoundManager.sm.playSound(3);
        startBonusAnimationRutine = StartCoroutine(startBonusAnimation());
        while (currentTime < timeRotate)
        {

            // Waits for the frame to end before adding Time.deltaTime, so the spin advances once
            // per rendered frame.
            yield return new WaitForEndOfFrame();
            currentTime += Time.deltaTime;
            float angle = angleWant * curve.Evaluate(currentTime / timeRotate);
            SpinObj.transform.eulerAngles = new Vector3(0, 0, angle + starAngle);
            print("Current Angle:- " + angle.ToString());
            print("Current Time:- " + currentTime.ToString());
        }

        spinWheelAnimation.SetActive(false);

        // "2" and "4" have their own sprites; any other bonus value, including "", shows a
        // randomly chosen entry from bonusImages.
        if (bonus == "2")
        {
            gameSpinBonusImage.transform.GetComponent<Image>().sprite = twoEx;
        }
        else if (bonus == "4")
        {
            gameSpinBonusImage.transform.GetComponent<Image>().sprite = fourEx;
        }
        else
        {
            int randomEx = Random.Range(0, bonusImages.Count - 1);
            gameSpinBonusImage.transform.GetComponent<Image>().sprite = bonusImages[randomEx];
        }

        gameSpinAnimationImage.SetActive(false);
        gameSpinBonusImage.SetActive(true);

        StopCoroutine(startBonusAnimationRutine);
        SoundManager.sm.playSound(10);

        checkWinLocal();
        // getResults redraws the result history and also starts checkWin for the server-side win
        // amount.
        StartCoroutine(getResults());
        StopCoroutine(spinWheelCorutine);
    }

    [SerializeField] public Coroutine startBonusAnimationRutine;
    /// <summary>
    /// Swaps the static bonus image for the animated one; the 1 second wait does nothing further.
    /// </summary>
    IEnumerator startBonusAnimation()
    {
        gameSpinBonusImage.SetActive(false);
        gameSpinAnimationImage.SetActive(true);
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Applies one per-second timer tick. It stores the slot and draw info, opens betting above 10
    /// seconds and closes it at 10 or below, plays the tick sound from 10 down to 5, pads single
    /// digits, and at 4 hides the light, the title and the info button. For example, "12" opens
    /// betting, "07" ticks, and "4" hides those items. int.Parse throws on non-numeric input.
    /// </summary>
    public void changeTimer(string sec, string slot_ids, string draw_dates, string draw_times)
    {
        if (isFirstTime)
        {
            isFirstTime = false;
        }
        slote_id = slot_ids;
        draw_date = draw_dates;
        draw_time = draw_times;
        gameIdText.text = "ID:" + slote_id;


        if (slote_id != slot_ids)
        {
            slote_id = slot_ids;
            gameIdText.text = "ID : " + slote_id;
        }

        // Only the exact text "10" turns the timer light on.
        if (sec == "10")
        {
            betInfoText.text = "No More Bet Please";
            isGameStart = false ;
            
            timerLight.SetActive(true);
        }else if(int.Parse(sec) > 10)
        {
            betInfoText.text = "Place your chip";
            isGameStart = true;
        }
        else
        {
            betInfoText.text = "No More Bet Please";
            isGameStart = false;
            
        }
        if (int.Parse(sec) <= 10 && int.Parse(sec) > 4)
        {
            SoundManager.sm.playSound(8);
        }
        if (int.Parse(sec) < 10)
        {
            this.timerText.text = "0" + sec;
        }
        else
        {
            this.timerText.text = sec;
        }
        if (int.Parse(sec) == 4)
        {
            timerLight.SetActive(false);
            titleBgs.SetActive(false);
            btnInfo.interactable = false;
        }
       
    }


    public void disableAllButton()
    {
        for (int j = 0; j < buttonList.Count; j++)
        {
            buttonList[j].transform.GetComponent<GNumberButton>().HideButton();
        }
    }

    public void enableAllButton()
    {
        for (int j = 0; j < buttonList.Count; j++)
        {
            buttonList[j].transform.GetComponent<GNumberButton>().ShowButton();
        }
    }
    /// <summary>
    /// Shows a waiting message, then claims every win for this game through drawClaimAll.
    /// </summary>
    private void btnAllClaimClicked()
    {
        betInfoText.text = "Wait For Draw Claim ..";
        StartCoroutine(drawAllClaim());
    }

    /// <summary>
    /// Sends the game id and user id. On "success" it zeroes the win text and refreshes the
    /// balance; a network error is only printed.
    /// </summary>
    IEnumerator drawAllClaim()
    {

        PlayerModel user = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("ur_id", user.ur_id);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawClaimAll/", wWWForm);
        yield return www.SendWebRequest();


        if (www.error != null)
        {
            print(www.error);
        }
        else
        {
            print("All Draw Info: " + www.downloadHandler.text);
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            if (response.code == "success")
            {
                totalWinText.text = "0";
                betInfoText.text = "";
                sgetUserInfo();
            }
        }
    }

    /// <summary>
    /// Non-coroutine wrapper so outside callers can start a balance refresh.
    /// </summary>
    public void sgetUserInfo()
    {
        StartCoroutine(getUserInfo());
    }

    /// <summary>
    /// Resets the screen for a new round: clears bets and button plays, reopens the number buttons,
    /// stores the new slot and draw times, zeroes playGame and opens betting. playClearInfo also
    /// starts a getUserInfo through resetCounter, so two refreshes run.
    /// </summary>
    public void nowGameStart(GameResponse gameResponse)
    {
        playedGameList.Clear();
        playedGameList = new List<PlayModel>();
        playClearInfo();
        for (int j = 0; j < buttonList.Count; j++)
        {
            buttonList[j].transform.GetComponent<GNumberButton>().clearPlay();
        }
        enableAllButton();
        playedList.Clear();
        playedList = new List<string>();
        slote_id = gameResponse.slote_id;
        draw_date = gameResponse.draw_date;
        draw_time = gameResponse.draw_time;


        timerText.text = "00";
        playGame = 0;
        isGameStart = true;
        isPlayedGame = true;
        StartCoroutine(getUserInfo());
        enableAllButton();
        betInfoText.text = "Place your chip";
    }

    public void gameEnd(GameResponse gameResponse)
    {

    }

    /// <summary>
    /// Takes a pushed result: ex "0" means no bonus, so it is stored as "". Then the spin starts.
    /// int.Parse throws if result_no is not numeric.
    /// </summary>
    public void updateResult(GameResultResponse gameResultResponse)
    {
        string result_no = gameResultResponse.result_no;
        predNum = int.Parse(result_no);
        if (gameResultResponse.ex != "0")
        {
            bonus = gameResultResponse.ex;
        }
        else
        {
            bonus = "";
        }
        spinWheelCorutine = StartCoroutine(spinWheel());
    }

    /// <summary>
    /// Replaces the local balance with the server value and saves the fresh user to local storage.
    /// On a network error the local point is left unchanged.
    /// </summary>
    IEnumerator getUserInfo()
    {

        PlayerModel user = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("userid", user.userid);

        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getUserByUserid/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
        }
        else
        {
            PlayerModel playerModel = JsonUtility.FromJson<PlayerModel>(www.downloadHandler.text);
            localStorage.saveUsers(playerModel);
            point = int.Parse(playerModel.point);

            balanceText.text = point.ToString();
            useridText.text = "FUN" + playerModel.userid;

        }
    }

    /// <summary>
    /// Posts a single removal for pred and refreshes the balance when the server answers "success".
    /// </summary>
    IEnumerator playGameRemoveNow(string pred, string point)
    {

        PlayerModel user = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", user.ur_id);
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("slot_id", slote_id);
        wWWForm.AddField("pred", pred);
        wWWForm.AddField("point", point);


        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "playGameRemoveNow/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
        }
        else
        {
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            if (response.code == "success")
            {
                StartCoroutine(getUserInfo());
            }

        }
    }

    /// <summary>
    /// Wrapper that starts getStopTimers.
    /// </summary>
    public void getStopTimerSec()
    {
        StartCoroutine(getStopTimers());
    }

    /// <summary>
    /// The server puts the stop-timer seconds in the code field; int.Parse throws if it is not an
    /// integer.
    /// </summary>
    IEnumerator getStopTimers()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);

        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getStopTimerSec/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
        }
        else
        {
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            StopTimerSec = int.Parse(response.code);
        }
    }

    /// <summary>
    /// Closes betting while the request is in flight. On "success" it clears the local bets and
    /// reopens betting. On an error or any other code, isGameStart stays false and the waiting
    /// message stays on screen.
    /// </summary>
    IEnumerator playGameNow()
    {
        isGameStart = false;
        betInfoText.text = "Please Wait For Bet Submit";
        // Newtonsoft turns the whole bet list into one JSON array string inside a single form
        // field.
        var playData = JsonConvert.SerializeObject(playedGameList.ToArray());
        wWWForm = new WWWForm();
        wWWForm.AddField("playData", playData);
        print(variables.baseUrl + variables.userClient + "playGameNows/");
        
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "playGameNows", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log(www.downloadHandler.text);
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            if (response.code == "success")
            {
                isPlayedGame = true;
                betInfoText.text = "Bet Submit Success";
                playClearInfo();
                isGameStart = true;
                btnBetOk.interactable = true;
                enableAllButton();
                StartCoroutine(getUserInfo());
            }
        }
    }

    /// <summary>
    /// Clears each button's play and empties playedGameList, then resetCounter shows 0 and
    /// refreshes the balance. playedList is not cleared here.
    /// </summary>
    public void playClearInfo()
    {

        for (int j = 0; j < buttonList.Count; j++)
        {
            buttonList[j].transform.GetComponent<GNumberButton>().clearPlay();
        }
        playedGameList.Clear();
        playedGameList = new List<PlayModel>();
        resetCounter();
    }

    /// <summary>
    /// The server returns the win amount for this slot in the code field, and it is shown as is.
    /// </summary>
    IEnumerator checkWin()
    {

        PlayerModel user = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", user.ur_id);
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("slote_id", slote_id);

        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "checkWin/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
        }
        else
        {
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            print("Win Text:- " + response.code);
            totalWinText.text = response.code;
            StartCoroutine(getUserInfo());
        }
    }

    /// <summary>
    /// Asks the server to clear this user's plays for the current slot and refreshes the balance on
    /// "success".
    /// </summary>
    IEnumerator clearPlayGame()
    {

        PlayerModel user = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", user.ur_id);
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("slot_id", slote_id);

        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "clearPlayGameWithSlote/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
        }
        else
        {
            print(www.downloadHandler.text);

            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            if (response.code == "success")
            {
                StartCoroutine(getUserInfo());
            }

        }
    }

    /// <summary>
    /// Loads the last 10 results, rebuilds the result boxes and, on the first success only, snaps
    /// the wheel to the newest result. The info button is re-enabled even when the request fails.
    /// </summary>
    IEnumerator getResults()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("record", "10");
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getResults/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
        }
        else
        {
            // JsonUtility cannot parse a top-level array, so the response is wrapped in an object
            // with a gameResultData field.
            GameResultModel gameResultsModel = JsonUtility.FromJson<GameResultModel>("{\"gameResultData\":" + www.downloadHandler.text + "}");
            StartCoroutine(checkWin());
            for (int j = 0; j < resultHolders.transform.childCount; j++)
            {
                // Destroy takes effect after the current frame, so childCount stays steady while
                // this loop runs.
                Destroy(resultHolders.transform.GetChild(j).gameObject);
            }
            for (var i = 0; i < gameResultsModel.gameResultData.Length; i++)
            {
                if (i == 0)
                {
                    if (!isLastRecordUpdate)
                    {
                        isLastRecordUpdate = true;
                        // Index 0 is the newest result; its number indexes spingAngle, which needs
                        // an entry for every possible result.
                        var lastAngle = getLastAngle(int.Parse(gameResultsModel.gameResultData[i].result_no));

                        // A duration of 0 sets the rotation at once.
                        SpinObj.transform.DORotate(new Vector3(0, 0, float.Parse(lastAngle)), 0f, RotateMode.Fast);
                    }
                }
                // Caps the history at 10 boxes, matching the record count requested.
                if (i <= 9)
                {
                    var resBox = Instantiate(ResBox, resultHolders.transform);
                    resBox.transform.GetComponent<GreenResBox>().setResultBox(gameResultsModel.gameResultData[i].result_no, gameResultsModel.gameResultData[i].ex);
                    print("Result Ex: " + gameResultsModel.gameResultData[i].ex);
                }
            }

        }
        btnInfo.interactable = true;
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException when no is not a valid index of spingAngle.
    /// </summary>
    public string getLastAngle(int no)
    {
        return spingAngle[no];
    }

    /// <summary>
    /// Reports a user status with the device name fixed to "Android"; errors are only printed.
    /// </summary>
    IEnumerator userInfoUpdate(string status)
    {

        PlayerModel user = localStorage.getUsers();


        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", user.ur_id);
        wWWForm.AddField("device_name", "Android");
        wWWForm.AddField("user_status", status);

        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "userInfoUpdate/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
        }
    }

    /// <summary>
    /// Reports status "0" as the application quits.
    /// </summary>
    void OnApplicationQuit()
    {
        StartCoroutine(userInfoUpdate("0"));
    }


    /// <summary>
    /// Only losing focus sends status "0"; regaining focus sends nothing.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        if (!focusStatus)
        {
            StartCoroutine(userInfoUpdate("0"));
        }
    }

    /// <summary>
    /// Closes the socket opened in ConnectionSocket.
    /// </summary>
    private void OnDestroy()
    {
        gameSocketf.socket.Close();
    }
    /// <summary>
    /// Expects JSON whose code is a user id and whose message is a device id. If it names this user
    /// but a different device, the local login is cleared and the Login scene loads.
    /// </summary>
    public void logOut(string message)
    {
        Response response = JsonUtility.FromJson<Response>(message);
        string userid = localStorage.getUsers().userid;
        string deviceUniqueID = SystemInfo.deviceUniqueIdentifier;
        if (userid == response.code && deviceUniqueID != response.message)
        {
            localStorage.logOut();
            SceneManager.LoadScene("Login");
        }
    }

    /// <summary>
    /// Joins a second room named after variables.GAME_NAME, using the same JSON round trip as
    /// joinGameRoom.
    /// </summary>
    public void joinGameRoom2()
    {
        print("Join New Room");
        RoomData roomData = new RoomData();
        roomData.roomId = variables.GAME_NAME;
        roomData.message = variables.GAME_NAME + " JOIN ROOM";
        var jsonObjectMessage = JsonConvert.SerializeObject(roomData);
        var jsonObject = JsonConvert.DeserializeObject(jsonObjectMessage);
        gameSocketf.EmitData("joinRoom", jsonObject);
    }

    /// <summary>
    /// After 10 seconds, emits NewLogin with a fixed code and this device's unique id, in the shape
    /// that logOut reads.
    /// </summary>
    IEnumerator sendMessage()
    {
        yield return new WaitForSeconds(10f);
        var deviceUniqueID = SystemInfo.deviceUniqueIdentifier;
        Response response = new Response();
        response.code = "123456";
        response.message = deviceUniqueID;
        var res = JsonConvert.SerializeObject(response);
        RoomData roomData = new RoomData();
        roomData.roomId = variables.GAME_NAME;
        roomData.message = res;
        var jsonObjectMessage = JsonConvert.SerializeObject(roomData);
        var jsonObject = JsonConvert.DeserializeObject(jsonObjectMessage);
        gameSocketf.EmitData("NewLogin", jsonObject);

    }

    /// <summary>
    /// Target of the repeating call set up in Awake; each call starts one login check.
    /// </summary>
    void startCheckUserExist()
    {
        Debug.Log("Function called!");
        StartCoroutine(checkUserExist());
    }


    /// <summary>
    /// Sends the user id and device id. Any code other than "success" sends the player to Login,
    /// while a network error is only printed and the scene stays.
    /// </summary>
    IEnumerator checkUserExist()
    {

        PlayerModel user = localStorage.getUsers();


        wWWForm = new WWWForm();
        wWWForm.AddField("userid", user.userid);
        wWWForm.AddField("device_id", SystemInfo.deviceUniqueIdentifier);

        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "checkUserLoginInfo/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
        }
        else
        {
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            if (response.code != "success")
            {
                SceneManager.LoadScene("Login");
            }
        }
    }

    /// <summary>
    /// Seconds left in the current draw, filled by getDrawTime and counted down by startTimer.
    /// </summary>
    public int remain_sec = 0;


    public Coroutine startTimerCorutine;
    /// <summary>
    /// Counts remain_sec down to 0 once per second. It plays ticks from 10 down to 5, lights the
    /// timer at 10, hides items at 4 and closes betting at 15 or less. It then polls for the result
    /// and starts getDrawTime for the next draw; a pending getDrawTime is stopped first so only one
    /// countdown drives the text.
    /// </summary>
    IEnumerator startTimer()
    {
        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }


        var final_sec = remain_sec;
        // Makes final_sec + 1 passes, showing each value down to 00; the one-second wait is
        // skipped only on the pass where i equals final_sec - 1.
        for (int i = 0; i <= final_sec; i++)
        {
            if (remain_sec <= 9)
            {
                timerText.text = "0" + remain_sec.ToString();
            }
            else
            {
                timerText.text = remain_sec.ToString();
            }

            if (remain_sec <= 10 && remain_sec > 4)
            {
                SoundManager.sm.playSound(8);
            }
            if(remain_sec == 10)
            {
                timerLight.SetActive(true);
            }

            if (remain_sec < 10)
            {
                timerText.text = "0" + remain_sec.ToString();
            }
            else
            {
                timerText.text = remain_sec.ToString();
            }
            if (remain_sec == 4)
            {
                timerLight.SetActive(false);
                titleBgs.SetActive(false);
                btnInfo.interactable = false;
            }

            // Betting closes here at 15 seconds, earlier than the 10-second limit in changeTimer.
            if (remain_sec <= 15)
            {
                isGameStart = false;
            }

            if(i != final_sec-1)
            {
                yield return new WaitForSeconds(1f);
            }
            remain_sec--;
        }
        if (startTimerCorutine != null)
        {
            StopCoroutine(startTimerCorutine);
        }

        // Starts the result poll that ends in spinWheel.
        StartCoroutine(getRewinRes());

        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }
        getDrawTimeRutine = StartCoroutine(getDrawTime());

    }

    /// <summary>
    /// Handle used to stop or replace the draw-time poll so that only one copy runs.
    /// </summary>
    public Coroutine getDrawTimeRutine;
     /// <summary>
     /// Asks the server for the current draw. An empty draw_time retries after 0.5 seconds;
     /// "not_start" shows "Game Closed" and retries the same way; any other value stores the slot,
     /// remaining seconds and draw time, opens betting and restarts startTimer. A network error
     /// stops the poll without retrying.
     /// </summary>
     IEnumerator getDrawTime()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);

        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getDrawTime/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
            if (getDrawTimeRutine != null)
            {
                StopCoroutine(getDrawTimeRutine);
            }
        }
        else
        {
            print(www.downloadHandler.text);
            DrawModel drawModel = JsonUtility.FromJson<DrawModel>(www.downloadHandler.text);
            if (drawModel.draw_time == "")
            {
                yield return new WaitForSeconds(0.5f);
                if (getDrawTimeRutine != null)
                {
                    StopCoroutine(getDrawTimeRutine);
                }
                getDrawTimeRutine = StartCoroutine(getDrawTime());
            }
            else if (drawModel.draw_time == "not_start")
            {
                yield return new WaitForSeconds(0.5f);
                timerText.text = "Game Closed";
                if (getDrawTimeRutine != null)
                {
                    StopCoroutine(getDrawTimeRutine);
                }
                getDrawTimeRutine = StartCoroutine(getDrawTime());
            }
            else
            {
                slote_id = drawModel.slote_id;
                gameIdText.text = slote_id;
                // int.Parse throws if remain_sec is not an integer.
                remain_sec = int.Parse(drawModel.remain_sec);
                isGameStart = true;
                draw_time = drawModel.draw_time;
                enableAllButton();

                if (startTimerCorutine != null)
                {
                    StopCoroutine(startTimerCorutine);
                }
                startTimerCorutine = StartCoroutine(startTimer());
            }
        }
    }

    /// <summary>
    /// Polls for this slot's result. "waiting" starts another request at once, with no delay; any
    /// other code is read as the result number, extaData as the bonus ("0" becomes ""), and the
    /// spin begins.
    /// </summary>
    IEnumerator getRewinRes()
    {

        PlayerModel user = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", user.ur_id);
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("slote_id", slote_id);

        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getRewinRes/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
        }
        else
        {
            print(www.downloadHandler.text);
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            if (response.code == "waiting")
            {
                StartCoroutine(getRewinRes());
            }
            else
            {
                var result_no = response.code;

                predNum = int.Parse(result_no);
                if (response.extaData != "0")
                {
                    bonus = response.extaData;
                }
                else
                {
                    bonus = "";
                }
                spinWheelCorutine = StartCoroutine(spinWheel());
            }

        }
    }

    /// <summary>
    /// Turns a 24-hour "HH:mm:ss" string into "hh:mm tt" using the current culture, so "14:05:00"
    /// becomes "02:05 PM" with English designators. Input that does not parse returns the literal
    /// text "Invalid Time Format".
    /// </summary>
    public class TimeFormatConverter
    {
        public static string ConvertToAMPM(string timeString)
        {
            System.DateTime dateTime;
            if (System.DateTime.TryParseExact(timeString, "HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out dateTime))
            {
                return dateTime.ToString("hh:mm tt");
            }
            else
            {
                return "Invalid Time Format";
            }
        }


    }



}
