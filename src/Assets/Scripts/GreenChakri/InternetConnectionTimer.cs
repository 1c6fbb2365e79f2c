/*
 * Polls network reachability every frame and, when the connection drops after having been up, asks
 * the GreenChakri manager to open its internet popup. The isTimeToCheckInternet flag alternates
 * between connect and disconnect, so each drop is reported once per connect–disconnect cycle.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InternetConnectionTimer : MonoBehaviour
{
    private bool isConnected ;
    public bool isTimeToCheckInternet = true;
    private float gameTimer;

    private void StartGameTimer()
    {
    }

    private void StopGameTimer()
    {
        if (GreenChakriManager.gm != null)
        {
            GreenChakriManager.gm.openInternetPoup();
        }
    }


    void Update()
    {
        bool currentConnectionStatus = Application.internetReachability != NetworkReachability.NotReachable;

        // isConnected starts false, so starting offline triggers nothing until a connection first
        // appears.
        if (currentConnectionStatus != isConnected)
        {
            isConnected = currentConnectionStatus;

            if (isConnected)
            {
                if (isTimeToCheckInternet)
                {
                    isTimeToCheckInternet = false;
                    StartGameTimer();
                }
            }
            else
            {
                if (!isTimeToCheckInternet)
                {
                    isTimeToCheckInternet = true;
                    StopGameTimer();
                }
            }
        }        
    }
}
