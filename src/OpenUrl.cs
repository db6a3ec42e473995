/*
 * Clicking this object opens the address kept in url.
 */
using UnityEngine;

public class OpenUrl : MonoBehaviour {

    public string url;

    void OnMouseDown()
    {
        Application.OpenURL(url);
    }
}
