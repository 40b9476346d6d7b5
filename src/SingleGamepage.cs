using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One game over the whole screen. Back closes it and shows again the tab that was hidden for it.
/// </summary>
public class SingleGamepage : MonoBehaviour
{
    #region Serilized_Fields
    [SerializeField] private TextMeshProUGUI _gameName;
    [SerializeField] private TextMeshProUGUI _description;
    [SerializeField] private Image _gameImage;
    [SerializeField] private Button _backBtn;
    #endregion

    #region Public_Methods
    private void Awake()
    {
        _backBtn.onClick.AddListener(Back);
    }

    /// <summary>
    /// Opened from a catalogue tile, which passes no MyGameItem.
    /// </summary>
    public void Setup(Content content, ExploreItem exploreItem, MyGameItem myGameItem)
    {
        _gameName.text = content.GameName;
        _description.text = content.Description;
        _gameImage.sprite = content.Image;
        gameObject.SetActive(true);
    }
    #endregion

    #region Private_Methods
    private void Back()
    {
        gameObject.SetActive(false);
        FindObjectOfType<HeaderPannel>().GetLastActiveTab().SetActive(true);
    }
    #endregion
}
