/*
 * Runs the launcher's top bar: it switches the four main content tabs, toggles the profile and
 * help dropdowns, shows user name, email, avatar and launcher version, and opens pages in the
 * browser or the embedded full-screen web view. _lastPressedButton and _lastActivateTab record the
 * current tab and are read by OpenMyAccountWebPage and by other screens through GetLastActiveTab.
 * Button colours come from the theme manager, which this object registers with in Start and leaves
 * in OnDestroy.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HeaderPannel : MonoBehaviour, IThemeObserver
{
    [SerializeField] private Button _websiteBtn;
    [SerializeField] private Button _exploreBtn;
    [SerializeField] private Button _myGamesBtn;
    [SerializeField] private Button _swevensvilleBtn;
    [SerializeField] private Button _hybridClassroomBtn;
    [SerializeField] private Button _helpButton;
    [SerializeField] private Button _myAccountBtn;

    [SerializeField] private GameObject _exploreTab;
    [SerializeField] private GameObject _myGamesTab;
    [SerializeField] private GameObject _swevensvilleTab;
    [SerializeField] private GameObject _hybridClassroomTab;
    [SerializeField] private GameObject _profileTab;
    [SerializeField] private GameObject _helpTab;

    [SerializeField] private Color _selectedColor;
    [SerializeField] private Color _defaultColor;

    /// <summary>
    /// Holds the highlighted tab button so SwitchTab can restore its default colour when another
    /// button is pressed.
    /// </summary>
    private Button _lastPressedButton;

    private GameObject _lastActivateTab;

    [SerializeField] private TextMeshProUGUI _userName;
    [SerializeField] private TextMeshProUGUI _userEmail;
    [SerializeField] private Image _profilePicture;
    [SerializeField] private TextMeshProUGUI _version;
    private LoginManager _loginManager;
    [SerializeField] private FullScreenWebView _fullScreenWebView;
    [SerializeField] private ConfirmationPopup _confirmationPopupPrefab;

    /// <summary>
    /// Runs as a coroutine: theme registration happens at once, tab setup and listeners one frame
    /// later, and the version text a frame after that.
    /// </summary>
    private IEnumerator Start()
    {
        ThemeManager.Instance.Register(this);

        yield return null;

        // If the explore tab is already active, SwitchTab returns at once, so this assignment is
        // what leaves _lastActivateTab set.
        _lastActivateTab = _exploreTab;

        SwitchTab(_exploreTab, _exploreBtn);

        _websiteBtn.onClick.AddListener(OpenWebsite);

        _exploreBtn.onClick.AddListener(()=>SwitchTab(_exploreTab, _exploreBtn));

        _myGamesBtn.onClick.AddListener(() => SwitchTab(_myGamesTab, _myGamesBtn));

        _swevensvilleBtn.onClick.AddListener(() => SwitchTab(_swevensvilleTab, _swevensvilleBtn));

        _hybridClassroomBtn.onClick.AddListener(() => SwitchTab(_hybridClassroomTab, _hybridClassroomBtn));

        _helpButton.onClick.AddListener(OpenHelpTab);

        _myAccountBtn.onClick.AddListener(OpenMyAccountWebPage);

        // The two lines below throw if the scene has no LoginManager.
        _loginManager = FindObjectOfType<LoginManager>();

        _userName.text = _loginManager.UserName;
        _userEmail.text = _loginManager.UserEmail;

        yield return null;
        _version.SetText($"Version: {Singleton<LauncherAutoUpdater>.Instance.GetDownloadedVersion()}");
    }

    public void LoadProfilePic(string userId)
    {
        //Get avatar of provided userid
        string url = $"{Singleton<APIConfig>.Instance.GetEndpoint("members")}{userId}/avatar";
        // Two chained requests: the first returns JSON holding a thumbnail URL, the second
        // downloads that image into the profile picture; a failure at either step is only logged.
        Singleton<APIManager>.Instance.GetRequest(url, null, (onSuccess) =>
        {
            Avatar avatarRes = JsonConvert.DeserializeObject<Avatar>(Encoding.UTF8.GetString(onSuccess));
            Singleton<APIManager>.Instance.GetRequest(avatarRes.thumb, null, (e) =>
            {
                
                _profilePicture.sprite = ImageLoader.OnImageDownloadSuccess(e);
            },
            (onError) =>
            {
                // Handle the error
                Debug.Log("Error is " + onError);
            });
        },
        (onError) =>
        {
            // Handle the error
            Debug.Log("Error is " + onError);
        });
    }

    private void SwitchTab(GameObject tabToActivate, Button pressedButton)
    {
        // Pressing the button of the tab already shown does nothing, including no colour change.
        if (tabToActivate != null && tabToActivate.activeInHierarchy) return;
        // Only the four main tabs are hidden here; the profile and help dropdowns keep their
        // state.
        _exploreTab.SetActive(false);
        _myGamesTab.SetActive(false);
        _swevensvilleTab.SetActive(false);
        _hybridClassroomTab.SetActive(false);

        // A null tab hides all four tabs while still highlighting the button and recording null as
        // the last tab.
        if (tabToActivate != null)
            tabToActivate.SetActive(true);

        if (_lastPressedButton != null)
        {
            _lastPressedButton.image.color = _defaultColor;
        }
        pressedButton.image.color = _selectedColor;
        _lastPressedButton = pressedButton;
        _lastActivateTab = tabToActivate;
    }

    public void OpenWebsite()
    {
        Application.OpenURL(Singleton<APIConfig>.Instance.GetEndpoint("website"));
    }

    public void OpenEventTab()
    {
        Application.OpenURL("https://connect.example/members/" + Singleton<LoginManager>.Instance.UserNickname + "/create-event/");
    }

    public void OpenContactUrl()
    {
        // The browser opens only on confirm, but the dropdowns below close at once whether or not
        // the user confirms.
        ShowConfirmationPopup("This will redirect you to open the browser. Are you sure you want to proceed?", ()=>
        {
            Application.OpenURL(Singleton<APIConfig>.Instance.GetEndpoint("help"));
        });
        _profileTab.SetActive(false);
        _helpTab.SetActive(false);
    }

    public void OpenProfileTab()
    {
        // Flips the profile dropdown and closes help, so at most one of the two is open
        // afterwards; OpenHelpTab mirrors this.
        _profileTab.SetActive(!_profileTab.activeInHierarchy);
        _helpTab.SetActive(false);
    }

    public void OpenHelpTab()
    {
        _helpTab.SetActive(!_helpTab.activeInHierarchy);
        _profileTab.SetActive(false);
    }
    // Callback when image is downloaded
    void OnImageDownloadSuccess(byte[] data)
    {
        // Create a new texture and load the image data
        Texture2D texture = new Texture2D(2, 2);
        // LoadImage resizes the 2x2 placeholder to the decoded size and returns false for data it
        // cannot decode; the sprite uses a centred pivot and 100 pixels per unit.
        if (texture.LoadImage(data))
        {
            // Create a sprite from the texture and assign it to the image
            Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
            _profilePicture.sprite = sprite;
        }
        else Debug.LogError("Failed to load image.");
    }

    string GetUsernameFromEmail(string email)
    {
        if (string.IsNullOrEmpty(email))
        {
            return string.Empty;
        }

        // Returns the text before the first '@'; an address without '@' comes back whole.
        string[] strings = email.Split('@');
        return strings[0];
    }

    public void OnThemeChanged(Theme theme)
    {
        // Only stores the colours; a button already tinted keeps its old colour until the next
        // SwitchTab.
        _defaultColor = theme.colorPalette.SurfaceColor;
        _selectedColor = theme.colorPalette.HighlightColor;
    }


    private void OnDestroy()
    {
        // Skips unregistering when no ThemeManager instance exists.
        if (ThemeManager.Instance != null)
        {
            ThemeManager.Instance.Unregister(this);
        }
    }

    public void AnimateMygameBtn()
    {
        StartCoroutine(AnimateMygamesBtn());
    }

    private IEnumerator AnimateMygamesBtn()
    {
        float animationDuration = 0.3f;
   
        // Grows to 120% over 0.3 s, then shrinks back over 0.3 s, while child index 1 stays
        // visible for 0.8 s, longer than the 0.6 s tween; the button needs at least two children.
        _myGamesBtn.transform.DOScale(Vector3.one *1.2f, animationDuration).SetEase(Ease.OutQuad).
        OnComplete(()=>_myGamesBtn.transform.DOScale(Vector3.one, animationDuration).SetEase(Ease.InQuad));
        _myGamesBtn.transform.GetChild(1).gameObject.SetActive(true);
        yield return new WaitForSeconds(0.8f);   
        _myGamesBtn.transform.GetChild(1).gameObject.SetActive(false);
    }

    void OpenMyAccountWebPage()
    {
        string url = $"https://connect.example/members/{Singleton<LoginManager>.Instance.UserNickname}/settings/";
        // The current tab is hidden while the web view is up, and the close callback, run when the
        // web view object is disabled, shows it again.
        _fullScreenWebView.EnableWebView(url,()=>_lastActivateTab.SetActive(true));
        _lastActivateTab.SetActive(false);
    }

    public GameObject GetLastActiveTab()
    {
        return _lastActivateTab;
    }

    public void ResetSettings()
    {
        // Deletes every key in PlayerPrefs for the application, not only this panel's settings,
        // then logs out.
        PlayerPrefs.DeleteAll();
        Singleton<LoginManager>.Instance.LogOut();
    }

    public void OpenReportBugWebPage()
    {
        Application.OpenURL("https://docs.google.com/forms/d/e/1FAIpQLSf8h6qqln_rWmZO264CJscxwXpWx8TxmxxIs4VqQRtvwA2ZuQ/viewform?hl=en");
    }

    private void ShowConfirmationPopup(string message1, System.Action onConfirm, System.Action onCancel = null)
    {
        Instantiate(_confirmationPopupPrefab).Show(message1, onConfirm, onCancel);
    }
}
