/*
 * Holds the shared service settings and runs the live game connection over Socket.IO. Variables
 * supplies the web-service base URL, taken from an environment variable when one is set, along
 * with the service path and game name. GameSocket registers its event handlers, connects, then
 * joins the game room and, when a GreenChakriManager exists, that manager's room too. Game events
 * arrive as JSON in the first data element and are forwarded to GreenChakriManager.gm only when
 * their roomId is "GreenChakri". The socket is closed when the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using DG.Tweening;
using System;
using Dpoch.SocketIO;

/// <summary>
/// Settings object; LobbyManager and GameSocket each create their own copy, so the base URL is read
/// from the environment once per instance.
/// </summary>
public class Variables
{
    public string baseUrl = Environment.GetEnvironmentVariable("GAME_BASE_URL") ?? "http://games.example/fga/";
    public string userClient = "WebServiceModule/";
    public string APP_ID = "1";
    public string GAME_NAME = "STARBADSHAH01";
    public string GAME_NAMES = "STAR BADSHAH LIVE";
}

public class GameSocket : MonoBehaviour
{
    /// <summary>
    /// The server address comes from the GAME_SOCKET_URL environment variable when set; otherwise
    /// the built-in fallback is used.
    /// </summary>
    public Dpoch.SocketIO.SocketIO socket = new Dpoch.SocketIO.SocketIO(Environment.GetEnvironmentVariable("GAME_SOCKET_URL") ?? "ws://203.0.113.10:3018/socket.io/?EIO=4&transport=websocket",30000,300000);

    /// <summary>
    /// The first GameSocket to wake keeps this slot; later instances do not replace it.
    /// </summary>
    public static GameSocket gameSocket;

    public Variables variables;

    private void Awake()
    {
        if(gameSocket == null){
            gameSocket = this;
        }

        variables = new Variables();
    }

    // Start is called before the first frame update
    void Start()
    {
        ConnectSocket();
    }

    //Error Show Function
    public void errorShow(SocketIOException err){
        print(err.ToString());
    }

    //Connect Function
    public void ConnectSocket()
    {
        // Handlers are attached before Connect so that no early event is missed; calling
        // ConnectSocket again would register every handler a second time.
        socket.OnOpen += () =>
        {
            Debug.Log("Socket open!");
        };

        socket.OnConnectFailed += () =>
        {
            Debug.Log("Socket failed to connect!");
        };

        // On close, the connection popup is shown only if the GreenChakri scene manager is
        // present.
        socket.OnClose += () =>
        {
            if (GreenChakriManager.gm != null)
            {
                GreenChakriManager.gm.openInternetPoup();
            }
        };

        socket.OnError += (err) =>
        {
            errorShow(err);
        };

        socket.On("testData", (ev) =>
        {
            print(ev.Data);
        });

        socket.On("joinRoom", (ev) =>
        {
            print("New Join Come Here"+ev.Data[0]);
        });

        socket.On("GameStart", (ev) =>
        {
            print(ev.Data[0]);
            // Each game event carries its payload as a JSON string in Data[0], which is parsed
            // into a GameResponse before the room is checked.
            GameResponse gr = JsonUtility.FromJson<GameResponse>(ev.Data[0].ToString());
            if(gr.roomId == "GreenChakri"){
                GreenChakriManager.gm.nowGameStart(gr);
            }
        });

        socket.On("Timer", (ev) =>
        {
            print(ev.Data[0]);
            GameResponse gr = JsonUtility.FromJson<GameResponse>(ev.Data[0].ToString());
            if (gr.roomId == "GreenChakri")
            {
                GreenChakriManager.gm.changeTimer(gr.sec, gr.slote_id, gr.draw_date, gr.draw_time);
            }
        });

        socket.On("GameEnd", (ev) =>
        {
            print(ev.Data[0]);
            GameResponse gr = JsonUtility.FromJson<GameResponse>(ev.Data[0].ToString());
            if(gr.roomId == "GreenChakri"){
                GreenChakriManager.gm.gameEnd(gr);
            }
        });

        socket.On("GameResult", (ev) =>
        {
            print(ev.Data[0]);
            GameResultResponse gr = JsonUtility.FromJson<GameResultResponse>(ev.Data[0].ToString());
            if(gr.roomId == "GreenChakri"){
                GreenChakriManager.gm.updateResult(gr);
            }
        });

        
        socket.On("NewLogin", (ev) =>
        {
            print(ev.Data[0]);
            // The RoomData message is handed on unparsed; as sendMessage shows, it can itself hold
            // a JSON Response with the user id and device id.
            RoomData rd = JsonUtility.FromJson<RoomData>(ev.Data[0].ToString());
            if (GreenChakriManager.gm != null)
            {
                GreenChakriManager.gm.logOut(rd.message);
            }
            
        });

        socket.On("chatSend", (ev) =>
        {
            print(ev.Data[0]);
        });

        socket.On("updateTournament", (ev) =>
        {
            print(ev.Data[0]);
        });


        socket.Connect();
        
        variables = new Variables();
        // The serialize-then-deserialize round trip turns RoomData into a Newtonsoft JSON object,
        // which is then emitted in place of a plain string.
        var test = JsonConvert.SerializeObject(new RoomData()
        {
            roomId = variables.GAME_NAME,
            message = "this is test message"
        });
        socket.Emit("joinRoom", JsonConvert.DeserializeObject(test));

        // The manager's own room is joined only when that manager exists, because joinGameRoom
        // reads GreenChakriManager.gm.roomId.
        if (GreenChakriManager.gm != null)
        {
            joinGameRoom();
        }

    }


    /// <summary>
    /// Requires GreenChakriManager.gm to be set and emits joinRoom with that manager's roomId.
    /// </summary>
    public void joinGameRoom()
    {
        print("Join New Room");
        var joinObj = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new RoomData()
        {
            roomId = GreenChakriManager.gm.roomId,
            message = "join bingo game"
        }));
        print(joinObj);
        socket.Emit("joinRoom", joinObj);
    }



    // Update is called once per frame
    void Update()
    {

    }

    private void OnDestroy()
    {
        socket.Close();
    }

    /// <summary>
    /// Sends the data as given, with no conversion, and logs the event name with the data.
    /// </summary>
    public void EmitData(string events,object data){
        socket.Emit(events, data);
        print("Event is:-"+events+" data is:-"+data);
    }


    //Update Message Mock Data Function
    IEnumerator updateMessage()
    {
        var joinObj = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new RoomData()
        {
            roomId = "mahadevlugo01",
            message = "this is test message"
        }));

        socket.Emit("joinRoom", joinObj);

        yield return new WaitForSeconds(1);
        for (int i = 0; i < 1000; i++)
        {
            var testObj = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new RoomData()
            {
                roomId = "myroom",
                message = "C10"
            }));
            socket.Emit("testData", testObj);
            yield return new WaitForSeconds(2);
        }
        
    }

}

[Serializable]
public class RoomData
{
    public string roomId;
    public string message;
}
