/*
 * Serializable record of a game result: room id, result number and ex, all as strings.
 */
using UnityEngine;

[System.Serializable]
public class GameResultResponse
{
    public string roomId;
    public string result_no;
    public string ex;
}
