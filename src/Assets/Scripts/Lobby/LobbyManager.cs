/*
 * Drives the lobby screen. It loads the stored player, shows their balance and id, and then talks
 * to the web service: it refreshes the player record and reports online status through
 * userInfoUpdate whenever the app starts, pauses, resumes or quits. A repeating check every seven
 * seconds sends the player back to login once the server stops confirming the session. Each
 * request coroutine builds a fresh WWWForm against variables.baseUrl, so Start must create
 * variables and localStorage before any request runs. Button handlers play a sound where needed
 * and load the matching game scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

[System.Serializable]
public class PlayerModel{

 public string ur_id ;
 public string sadmin_id ;
 public string agent_id ;
 public string admin_id ;
 public string stockage_id ;
 public string distributer_id ;
 public string name ;
 public string role ;
 public string userid ;
 public string password ;
 public string point ;
 public string comm_balance ;
 public string comm_per ;
 public string device_name ;
 public string regi_date ;
 public string regi_time ;
 public string regi_from ;
 public string user_status ;
 public string is_deleted ;
 public string is_blocked ;
}

[System.Serializable]
public class Response{
    public string code ;
    public string message ;
    public string extaData ;
}
public class LobbyManager : MonoBehaviour
{
    /// <summary>
    /// Singleton slot: the first LobbyManager to wake keeps it, and later instances do not replace
    /// it.
    /// </summary>
    public static LobbyManager lbm;
    public Variables variables;
    public LocalStorage localStorage;
    public TMP_Text balanceText;
    public TMP_Text useridText;

    /// <summary>
    /// Integer copy of the player's point balance, kept in step with balanceText each time the
    /// record is loaded or refreshed.
    /// </summary>
    public int point;

    //Buttons
    public Button btnLogout;
    public Button btnGreenChakri;


    // WWW Form
    WWWForm wWWForm;

    public GameObject netPopupMessage;
    public Transform dialogHolder;
    public GameObject BGS;

    /// <summary>
    /// Screen sizing happens in Awake so the background is scaled before the first frame, ahead of
    /// anything Start does.
    /// </summary>
    void Awake()
    {
        if(lbm == null){
            lbm = this;
        }

        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        print("Screen Width: " + screenWidth);
		print("Screen Height: " + screenHeight);
		print("Screen Resultion: " + screenWidth + "x" + screenHeight);
        ScreenSetup(screenWidth, screenHeight);
    }

    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // The request coroutines started below read baseUrl and userClient from this object, so it
        // must exist before any of them runs.
        variables = new Variables();

        wWWForm = new WWWForm();

        localStorage = new LocalStorage();
        PlayerModel playerModel = localStorage.getUsers();
        // int.Parse throws if the stored point is null or not a whole number, and that would stop
        // the rest of Start.
        point = int.Parse(playerModel.point);
        balanceText.text = point.ToString();
        useridText.text = "FUN" + playerModel.userid;


        btnLogout.onClick.AddListener(logoutClicked);
        btnGreenChakri.onClick.AddListener(btnGreenChakriClicked);

        // Starts the session check at once and repeats it every 7 seconds for as long as this
        // object is active.
        InvokeRepeating("startCheckUserExist", 0.0f, 7f);

        StartCoroutine(getUserInfo());

        // Status "1" marks the player online; pause, quit and the close button send "0".
        StartCoroutine(userInfoUpdate("1", "First"));

        joinGameRoom();

        StartCoroutine(sendMessage());

        checkMessage();
    }

    /// <summary>
    /// Scales the background only for the exact resolutions listed; any other size leaves its
    /// current scale unchanged, e.g. 2960x1440 becomes (1.08, 0.94) and 1366x768 is not touched.
    /// </summary>
    public void ScreenSetup(int screenWidth,int screenHeight){
        if(screenWidth == 2560 && screenHeight == 1440){
            BGS.transform.localScale = new Vector3(1.0f,1.0f,1f);
        }
        if(screenWidth == 2960 && screenHeight == 1440){
            BGS.transform.localScale = new Vector3(1.08f,0.94f,1f);
        }
        if (screenWidth == 2160 && screenHeight == 1080)
        {
            BGS.transform.localScale = new Vector3(1.06f, 0.95f, 1f);
        }
        // The two 16:9 sizes share the unscaled background.
        if (screenWidth == 1920 && screenHeight == 1080 || screenWidth == 1280 && screenHeight == 720)
        {
            BGS.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        if (screenWidth == 1600 && screenHeight == 720)
        {
            BGS.transform.localScale = new Vector3(1.12f, 0.9f, 1f);
        }
        if (screenWidth == 2408 && screenHeight == 1080)
        {
            BGS.transform.localScale = new Vector3(1.12f, 0.89f, 1f);
        }
    }

    public void checkMessage()
    {
        localStorage = new LocalStorage();
        // A fresh LocalStorage is read, and the connection popup is placed under dialogHolder only
        // when the stored net-message flag is true.
        if(localStorage.getNetMessage() == true){
            GameObject netMess = Instantiate(netPopupMessage, dialogHolder);
        }
    }



    void btnGreenChakriClicked()
    {
        SoundManager.sm.playSound(0);
        StartCoroutine(startOpen());
    }

    /// <summary>
    /// Waits one second after the click sound starts before loading the scene.
    /// </summary>
    IEnumerator startOpen()
    {
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene("GreenChakri");
    }

    void btnChangePasswordClicked(){
        
    }

    void btntitliSorat2Clicked()
    {
        SceneManager.LoadScene("titli2");
    }

    void btnFunTarget2Clicked()
    {
        SceneManager.LoadScene("FunTargetTwo");
    }

    void btnFunTarget1Clicked()
    {
        SceneManager.LoadScene("FunTarget");
    }


    void btntitliSoratClicked()
    {
        SceneManager.LoadScene("titli");
    }


    //Join Function
    public void joinGameRoom()
    {
        print("Join New Room");
        var joinObj = JsonConvert.SerializeObject(new RoomData()
        {
            roomId = variables.GAME_NAME,
            message = variables.GAME_NAME + " JOIN ROOM"
        });

    }



    void btn16CardClicked()
    {
        SceneManager.LoadScene("SolahCard");
    }

    void btn12CardClicked()
    {
        SceneManager.LoadScene("JeetoJocker");
    }

    void doubleChanceClicked()
    {
        SceneManager.LoadScene("DoubleChance");
    }

    void spintowinClicked()
    {
        SceneManager.LoadScene("spintowin");
    }


    void closeButtonClicked()
    {
        // Reports the player offline before quitting.
        StartCoroutine(userInfoUpdate("0", "ClosebuttonClicked"));
        Application.Quit();
    }

    //logout clicked
    void logoutClicked()
    {
        SoundManager.sm.playSound(0);
        localStorage.logOut();
        StartCoroutine(gotoLogin());
    }

    /// <summary>
    /// Waits 1.5 seconds after the logout sound and local logout before loading the login scene.
    /// </summary>
    IEnumerator gotoLogin()
    {
        yield return new WaitForSeconds(1.5f);
        SceneManager.LoadScene("Login");
    }


    /// <summary>
    /// Posts ur_id, a fixed device name and the given status to userInfoUpdate/; mess is used only
    /// for logging, and a failed request is printed without retry.
    /// </summary>
    IEnumerator userInfoUpdate(string status, string mess)
    {
        localStorage = new LocalStorage();
        print("First time Call:- "+status);
        print("First time Call For:- " + mess);
        PlayerModel playerModel = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id",playerModel.ur_id);
        wWWForm.AddField("device_name","Android");
        wWWForm.AddField("user_status", status);

        UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "userInfoUpdate/", wWWForm);
        yield return w.SendWebRequest();
        if (w.error != null)
        {
            print(w.error);
        }
    }

    //Get User Info
    IEnumerator getUserInfo()
    {       
        PlayerModel playerModel = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", playerModel.userid);
        UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getUserByUserid/", wWWForm);
        yield return w.SendWebRequest();

        if (w.error != null)
        {
            print(w.error);
        }
        else
        {
            string responseText = w.downloadHandler.text;

            // JsonUtility fills only the fields present in the reply; the result replaces the
            // stored record, and the balance is parsed again from it.
            PlayerModel playM = JsonUtility.FromJson<PlayerModel>(responseText);

            localStorage.saveUsers(playM);

            point = int.Parse(playM.point);

            balanceText.text = point.ToString();
        }
    }

    //Update User Info
    private void OnApplicationQuit()
    {
        StartCoroutine(userInfoUpdate("0", "Application Quit"));

    }


    private void OnApplicationPause(bool pauseStatus)
    {
        // Pausing (true) sends "0" and resuming (false) sends "1", so status follows whether the
        // app is in the foreground.
        StartCoroutine(userInfoUpdate(pauseStatus ? "0" : "1", "Application Pause"));
    }


    public void logOut(string message)
    {
        print(message);
        // Expects a Response whose code is a user id and whose message is a device id, the same
        // shape sendMessage builds.
        Response res = JsonUtility.FromJson<Response>(message);

        string userid = localStorage.getUsers().userid;
        string deviceUniqueID = SystemInfo.deviceUniqueIdentifier;

        // Logs out only when the id is this player's but the device differs, e.g. code "1001" with
        // another device id logs out, while the same device or a different user id leaves the
        // session alone.
        if(userid == res.code && deviceUniqueID != res.message){
            print("Not Match Here");
            localStorage.logOut();
            SceneManager.LoadScene("LoginScene");
        }else{
            print("Match Here");
        }
    }


    //Send Message
    IEnumerator sendMessage()
    {
        yield return null;
        PlayerModel playerModel = localStorage.getUsers();
        string deviceUniqueID = SystemInfo.deviceUniqueIdentifier;
        var res = JsonConvert.SerializeObject(new Response()
        {
            code = playerModel.userid,
            message = deviceUniqueID
        });

        var message = JsonConvert.SerializeObject(new RoomData()
        {
            roomId = variables.GAME_NAME,
            message = res
        });
    }


    void startCheckUserExist()
    {
        Debug.Log("Function called!");
        StartCoroutine(checkUserExist());
    }


    /// <summary>
    /// Posts userid and this device's id to checkUserLoginInfo/; any code other than "success"
    /// loads the login scene, while a network error is only printed and keeps the player here.
    /// </summary>
    IEnumerator checkUserExist()
    {
        PlayerModel playerModel = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", playerModel.userid);
        wWWForm.AddField("device_id", SystemInfo.deviceUniqueIdentifier);

        UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "checkUserLoginInfo/", wWWForm);
        yield return w.SendWebRequest();

        if (w.error != null)
        {
            print(w.error);
        }
        else
        {
            string responseTxt = w.downloadHandler.text;
            Response res = JsonUtility.FromJson<Response>(responseTxt);

            string status = res.code;

            if(status != "success")
            {
                SceneManager.LoadScene("Login");
            }            
        }
    }
}
