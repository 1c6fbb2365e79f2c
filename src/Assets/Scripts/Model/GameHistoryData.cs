/// <summary>
/// Serializable game history row; every field is kept as a string.
/// </summary>
[System.Serializable]
public class GameHistoryData
{
   public string sno;
   public string gameid;
   public string play;
   public string win;
   public string end;   
}
