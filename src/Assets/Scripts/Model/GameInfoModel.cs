/*
 * Serializable game settings record with minimum and maximum bet fields.
 */
using UnityEngine;

[System.Serializable]
public class GameInfoModel
{
    public string gbi_id ;
    public string min_bet_in ;
    public string min_bet_out ;
    public string max_bet_in ;
    public string max_bet_out ;

}
