using UnityEngine;

/// <summary>
/// The player's progress: the set played, the sets open, the highest avatar, the game's score and
/// the best score. Open sets, the best score and the avatar are kept in PlayerPrefs.
/// </summary>
public class PlayerData : MonoBehaviour {

    public static float player_score_multipler = 1f;

    private int _currentSet = 1;
    private int _score = 0;

    public int GetMaxSet()
    {
        return PlayerPrefs.GetInt("max_set", 1);
    }

    public int GetCurrentSet()
    {
        return _currentSet;
    }

    /// <summary>
    /// The game about to start plays the highest open set.
    /// </summary>
    public void CheckLatestSet()
    {
        _currentSet = GetMaxSet();
    }

    public void NextSet()
    {
        if (_currentSet + 1 > GetMaxSet())
        {
            PlayerPrefs.SetInt("max_set", _currentSet + 1);
        }
    }

    public void UpdateScore(int score)
    {
        _score = score;
    }

    public void CheckAvatar(int av)
    {
        if (av > PlayerPrefs.GetInt("avatar", 1))
        {
            PlayerPrefs.SetInt("avatar", av);
        }
    }

    /// <summary>
    /// Saves the kept score as the best when it is above the saved best, and says whether it was.
    /// </summary>
    public bool SaveBestScore()
    {
        if (_score > PlayerPrefs.GetInt("best_score", 0))
        {
            PlayerPrefs.SetInt("best_score", _score);
            return true;
        }
        return false;
    }
}
