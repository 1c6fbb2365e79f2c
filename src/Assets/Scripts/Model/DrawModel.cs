/*
 * Serializable record of a draw's time, slot id and remaining seconds, all kept as strings.
 */
using UnityEngine;

[System.Serializable]
public class DrawModel
{
    public string draw_time;
    public string slote_id;
    public string remain_sec;
}
