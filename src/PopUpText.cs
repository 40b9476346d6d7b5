using TMPro;
using UnityEngine;

/// <summary>
/// A short message shown at a given height that goes away by itself.
/// </summary>
public class PopUpText : MonoBehaviour
{
    #region Serilized_Fields
    [SerializeField] private TextMeshProUGUI _text;
    [SerializeField] private float _duration = 2f;
    #endregion

    #region Public_Methods
    public void Show(string text, float y)
    {
        _text.text = text;
        transform.localPosition = new Vector3(0, y, 0);
        Destroy(gameObject, _duration);
    }
    #endregion
}
