/*
 * Holds an array of serializable game result rows, each pairing a result number and color with
 * slot and date fields.
 */
using UnityEngine;

[System.Serializable]
public class GameResultModel
{
    public GameResultData[] gameResultData;
}

[System.Serializable]
public class GameResultData
{
    public string grst_id ;
    public string gm_id ;
    public string slote_id ;
    public string result_no ;
    public string result_color ;
    public string ex ;
    public string date_g ;
}
