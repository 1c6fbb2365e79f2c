using UnityEngine;

public class LocalStorage
{
    // The signed-in player, kept as JSON in PlayerPrefs
    public PlayerModel getUsers()
    {
        string users = PlayerPrefs.GetString("users", "");
        if (users == "")
        {
            return null;
        }
        return JsonUtility.FromJson<PlayerModel>(users);
    }

    public void saveUsers(PlayerModel playerModel)
    {
        PlayerPrefs.SetString("users", JsonUtility.ToJson(playerModel));
        PlayerPrefs.Save();
    }

    public void logOut()
    {
        PlayerPrefs.DeleteKey("users");
        PlayerPrefs.Save();
    }

    // The connection-lost notice: saved by the game, shown once by the lobby
    public bool getNetMessage()
    {
        bool isLost = PlayerPrefs.GetString("netMessage", "") == "yes";
        PlayerPrefs.DeleteKey("netMessage");
        PlayerPrefs.Save();
        return isLost;
    }

    public void saveNetMessage(string message)
    {
        PlayerPrefs.SetString("netMessage", message);
        PlayerPrefs.Save();
    }
}
