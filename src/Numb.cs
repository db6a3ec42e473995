using UnityEngine;

/// <summary>
/// A tile on the board. A tile from the prefab is a 2 with avatar 1; MainManager sets the number
/// and avatar of a merged tile.
/// </summary>
public class Numb : MonoBehaviour {

    public int number = 2;
    public int avatar = 1;
    public TextMesh text;

    private Vector3 _from;
    private Vector3 _to;
    private float _lerpTime = 0f;
    private bool _moving = false;

    /// <summary>
    /// Slides the tile to (x, y), keeping its z, over MainManager.TOTAL_LERP_DURATION seconds.
    /// </summary>
    public void MoveTo(float x, float y)
    {
        _from = transform.position;
        _to = new Vector3(x, y, _from.z);
        _lerpTime = 0f;
        _moving = true;
    }

    public void UpdateText()
    {
        text.text = number.ToString();
    }

    void Update()
    {
        if (_moving)
        {
            _lerpTime += Time.deltaTime;
            if (_lerpTime < MainManager.TOTAL_LERP_DURATION)
            {
                transform.position = Vector3.Lerp(_from, _to, _lerpTime / MainManager.TOTAL_LERP_DURATION);
            }
            else
            {
                transform.position = _to;
                _moving = false;
            }
        }
    }
}
