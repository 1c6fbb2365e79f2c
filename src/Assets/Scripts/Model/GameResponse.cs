/*
 * Serializable game message carrying room, slot, draw date and time.
 */
using UnityEngine;

[System.Serializable]
public class GameResponse
{
    public string roomId;
    public string data;
    public string draw_date;
    public string draw_time;
    public string slote_id;
    public string sec;
}
