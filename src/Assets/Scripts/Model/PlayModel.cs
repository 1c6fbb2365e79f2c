/*
 * Serializable record of one play: ten string fields, from barcode and ids to point and the play
 * and draw dates and times.
 */
using UnityEngine;

[System.Serializable]
public class PlayModel
{
    public string barcode ;
    public string ur_id ;
    public string gm_id ;
    public string slote_id ;
    public string pred_game ;
    public string point ;
    public string date ;
    public string time ;
    public string draw_date ;
    public string draw_time ;
}
