/*
 * Drives one selectable game tile in the explore grid. Setup binds a Content entry, and each user
 * change of the tile's toggle goes through a confirmation popup before the game is added to or
 * removed from the download controller. _isToggleChangingProgrammatically is raised around every
 * code-driven write to the toggle so OnToggleChanged ignores it, and UpdateToggleUI redraws the
 * tick and background separately from the toggle value. Setup must run before SetImage, GetContent
 * or any toggle change, since they all read _content; Start must have run before
 * OpenSingleGamePage.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TMPro;

public class ExploreItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image _gameImage;
    [SerializeField] private TextMeshProUGUI _gameName;
    [SerializeField] private PopUpText _popUpText;
    [SerializeField] private Toggle selectToggle;

    private Content _content;
    [SerializeField] private ConfirmationPopup _confirmationPopupPrefab;
    [SerializeField] private GameObject _clearSubsPopUpPrefab;
    private SingleGamepage _singleGamePage;

    public Image _toggleBackground;

    [SerializeField] private GameObject _toggleTick;

    /// <summary>
    /// True only while code writes selectToggle.isOn, so the onValueChanged callback that write
    /// raises returns early instead of opening another popup.
    /// </summary>
    private bool _isToggleChangingProgrammatically;

    [SerializeField] private Color _selectedColor;

    [SerializeField] private Color _defaultColor;

    [SerializeField] private GameObject _gif;
    /// <summary>
    /// OnlyOn refuses deselection from the tile by flipping the toggle straight back on; OnAndOff
    /// asks for confirmation before removing the game.
    /// </summary>
    [SerializeField] private ToggleMode _toggleMode;
    private void Start()
    {
        // Passing true also finds an inactive page, so a tile can open the page while it is
        // hidden.
        _singleGamePage = FindObjectOfType<SingleGamepage>(true);
    }

    public void Setup(Content content, bool isSelected)
    {
        _gameName.text = content.GameName;
        _content = content;
        gameObject.name = content.GameName;
        // Assigned before the listener is added, so this initial value does not reach
        // OnToggleChanged.
        selectToggle.isOn = isSelected;

        selectToggle.onValueChanged.AddListener(OnToggleChanged);
        UpdateToggleUI(isSelected);

        // Only show gif if category is NOT "Casualgames"
        _gif.SetActive(content.Category != "Casualgames");
    }

    public enum ToggleMode
    {
        OnlyOn,
        OnAndOff
    }

    public void SetImage(Sprite sprite)
    {
        _content.Image = sprite;
        _gameImage.sprite = sprite;
        _gameImage.color = Color.white;
        // White leaves the sprite's own colours untouched; GetComponent returns null and this line
        // throws if the image object has no ThemableUI.
        _gameImage.gameObject.GetComponent<ThemableUI>().Unregister();
    }

    private void OnToggleChanged(bool isOn)
    {
        if (_isToggleChangingProgrammatically) return;

        if (isOn)
        {
            // Ensure we don't exceed MaxSelectedItems

            if (Singleton<SubscriptionManager>.Instance.SelectedItemsCount < Singleton<SubscriptionManager>.Instance.MaxSelectedItems)
            {
                ShowConfirmationPopup(
                    "Do you want to add " + _content.GameName + " to your subscription?",
                    "Note: Games can't be changed until the subscription renews.",
                    () =>
                    {
                        // Runs only on confirm; the toggle is already on, so only the controller
                        // and the visuals need updating.
                        Singleton<alter.learning.DownloadController>.Instance
                            .AddSelectedGame(_content);
                        FindObjectOfType<HeaderPannel>().AnimateMygameBtn();
                        UpdateToggleUI(true);
                    },
                    () =>
                    {
                        // Revert toggle if cancelled
                        _isToggleChangingProgrammatically = true;
                        selectToggle.isOn = false;
                        _isToggleChangingProgrammatically = false;
                        UpdateToggleUI(false);
                    });
            }
            else
            {
                // Show warning when max limit is reached
                // Parented to the root of the hierarchy so the warning is drawn over the whole
                // screen rather than clipped inside the scrolling list.
                Instantiate(_popUpText, GetTopParent(transform))
                    .Show("To select more games please upgrade your subscription", -350);

                // The user's click already turned the toggle on, so it is forced back off under
                // the flag; the visuals were never switched on, so no UpdateToggleUI call is
                // needed.
                _isToggleChangingProgrammatically = true;
                selectToggle.isOn = false;
                _isToggleChangingProgrammatically = false;


            }
        }
        else
        {
            if (_toggleMode == ToggleMode.OnAndOff)
            {
                ShowConfirmationPopup("Are you sure you want to unselect this game?",
                    () =>
                    {
                        // Created with no parent, so it sits at the scene root.
                        Instantiate(_clearSubsPopUpPrefab);
                        Singleton<alter.learning.DownloadController>.Instance
                            .RemoveSelectedGame(_content);
                        UpdateToggleUI(false);
                    },
                    () =>
                    {
                        // Revert toggle if cancelled
                        _isToggleChangingProgrammatically = true;
                        selectToggle.isOn = true;
                        _isToggleChangingProgrammatically = false;
                        UpdateToggleUI(true);
                    });
            }
            else
            {
                // OnlyOn mode: the deselection is undone immediately, with no popup and no
                // controller call.
                _isToggleChangingProgrammatically = true;
                selectToggle.isOn = true;
                _isToggleChangingProgrammatically = false;
                UpdateToggleUI(selectToggle.isOn);
            }
        }
    }

    public void ForceToggleOff()
    {
        _isToggleChangingProgrammatically = true;
        selectToggle.isOn = false;
        // Unlike the user path, no popup is shown and the controller is changed directly.
        Singleton<alter.learning.DownloadController>.Instance.RemoveSelectedGame(_content);
        _isToggleChangingProgrammatically = false;
        UpdateToggleUI(false);
    }

    public void ForceToggleOn()
    {
        _isToggleChangingProgrammatically = true;
        selectToggle.isOn = true;
        Singleton<alter.learning.DownloadController>.Instance.AddSelectedGame(_content);
        _isToggleChangingProgrammatically = false;
        UpdateToggleUI(true);
    }

    public Content GetContent()
    {
        return _content;
    }

    public void UpdateToggleUI(bool isOn)
    {
        if (isOn)
        {
            _toggleBackground.color = _selectedColor;
            _toggleBackground.fillCenter = true;
            _toggleTick.SetActive(true);
        }
        else
        {
            _toggleBackground.color = _defaultColor;
            _toggleBackground.fillCenter = false;
            _toggleTick.SetActive(false);
        }
    }

    /// <summary>
    /// Walks parent links up to the hierarchy root; a transform with no parent is returned as is.
    /// </summary>
    public Transform GetTopParent(Transform child)
    {
        Transform top = child;
        while (top.parent != null)
        {
            top = top.parent;
        }

        return top;
    }
    public void OpenSingleGamePage()
    {
        // Hides the header's last shown tab before the single-game page is set up; throws if the
        // scene has no HeaderPannel.
        FindObjectOfType<HeaderPannel>().GetLastActiveTab().SetActive(false);
        _singleGamePage.Setup(_content, this, null);
    }

    private void ShowConfirmationPopup(string message1, string message2, System.Action onConfirm, System.Action onCancel)
    {
        Instantiate(_confirmationPopupPrefab).Show(message1, message2, onConfirm, onCancel);
    }

    private void ShowConfirmationPopup(string message1, System.Action onConfirm, System.Action onCancel)
    {
        Instantiate(_confirmationPopupPrefab).Show(message1, onConfirm, onCancel);
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Scales to 110% over 0.2 seconds; OnPointerExit tweens back to normal size over the same
        // time.
        transform.DOScale(Vector3.one * 1.1f, 0.2f); // Grow smoothly
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        transform.DOScale(Vector3.one, 0.2f); // Return smoothly
    }
}
