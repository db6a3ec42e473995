using UnityEngine;

/// <summary>
/// Shows the end of a game: MainManager sends ActivateWin and ActivateLose to this object.
/// </summary>
public class Stat : MonoBehaviour {

    public MainManager mainManager;

    void ActivateWin()
    {
        mainManager.p_win.SetActive(true);
        mainManager.player.NextSet();
    }

    void ActivateLose()
    {
        mainManager.p_lose.SetActive(true);
    }
}
