/*
 * Runs a guided panel of three steps for one game: download it, create an event (hosts only), then
 * launch it. Tutorial progress is kept in PlayerPrefs under two keys, and the host or attendee
 * choice is held in memory. Button handlers and theme changes all funnel into RefreshUI. RefreshUI
 * rereads the download and event state, picks the dialogue text from the step index, then dims and
 * locks the steps not yet reachable. The theme manager must be registered in Start and
 * unregistered in OnDestroy so that theme switches reach OnThemeChanged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HybridClassroomGuide : MonoBehaviour, IThemeObserver
{
    #region Private_Fields

    /// <summary>
    /// Stored as 1 once the user creates an event, and also whenever the tutorial counts as played.
    /// RefreshUI reads it to decide whether the launch step is open.
    /// </summary>
    private const string HC_EVENT = "HC_EVENT";

    /// <summary>
    /// Set to 1 by SkipTutorial and LaunchBtn. It is checked at the start of every RefreshUI.
    /// </summary>
    private const string HC_PLAYED = "HC_PLAYED";

    private bool _isdownloadCompleted;

    private bool _isEventCreated;

    private bool _isUserHost;

    private bool _isPlayed;

    /// <summary>
    /// Indexes _Guidetext and takes values 0 to 4, so _Guidetext needs at least five entries.
    /// </summary>
    private int step;

    #endregion
    #region Serilized_Fields

    [SerializeField]
    private Color _defaultColor;

    [SerializeField]
    private Color _disableColor;

    [SerializeField]
    private Color _greyColor;


    [SerializeField]
    private Button _hostEventBtn;

    [SerializeField]
    private Button _attendEventBtn;

    [SerializeField]
    private Button _downloadBtn;

    [SerializeField]
    private Button _createEvent;

    [SerializeField]
    private Button _launchBtn;

    [SerializeField]
    private GameObject _createEventStep;

    [SerializeField]
    private GameObject _dialougeBox;

    [SerializeField]
    private GameObject _blackScreen;

    [SerializeField]
    private TextMeshProUGUI _step1txt;

    [SerializeField]
    private TextMeshProUGUI _step2txt;

    [SerializeField]
    private TextMeshProUGUI _step3txt;

    [SerializeField]
    private TextMeshProUGUI _dialougeBoxtxt;

    [SerializeField]
    private MyGameItem _gameItem;

    [SerializeField]
    private HybridClassroomPage _hybridClassroomPage;

    /// <summary>
    /// Needs at least three groups. Group 0 is open until the download is done, then group 1 opens,
    /// and group 2 opens only once an event counts as created.
    /// </summary>
    [SerializeField]
    private CanvasGroup[] _stepGroup;

    [SerializeField]
    private string[] _Guidetext;

    [SerializeField]
    private Image _downloadProgressbar;

    [SerializeField]
    private GameObject _updateIndicator;
    #endregion

    #region Public_Methods

    private void Awake()
    {
        // Hides the dialogue before the first frame when an earlier session already finished the
        // tutorial.
        EnableDialougeBox();
    }

    private void Start()
    {
        Singleton<ThemeManager>.Instance.Register(this);

        _hostEventBtn.onClick.AddListener(OnHostEventClicked);
        _attendEventBtn.onClick.AddListener(OnAttendEventClicked);
        _downloadBtn.onClick.AddListener(OnDownloadBtnClick);
        _createEvent.onClick.AddListener(OnCreateEventClick);
        _launchBtn.onClick.AddListener(LaunchBtn);
    }

    private void OnEnable()
    {
        // Each enable starts from the host view, because the host or attendee choice is not saved.
        _isUserHost = true;
        RefreshUI();
    }

    private void OnDestroy()
    {
        Singleton<ThemeManager>.Instance.Unregister(this);
    }

    private void EnableDialougeBox()
    {
        _isPlayed = LoadPlayerPrefs(HC_PLAYED);
        // Writing HC_EVENT here makes every later RefreshUI treat the event as created. After the
        // tutorial ends, both hosts and attendees get the launch step opened.
        if (_isPlayed)
        {
            _dialougeBox.SetActive(false);
            _blackScreen.SetActive(false);
            PlayerPrefs.SetInt(HC_EVENT, 1);
            PlayerPrefs.SetInt(HC_PLAYED, 1);
        }
    }

    public void SkipTutorial()
    {
        PlayerPrefs.SetInt(HC_PLAYED, 1);
        EnableDialougeBox();
    }

    private void OnHostEventClicked()
    {
        // Only the first choice moves the dialogue from step 0 to step 1. Later switches leave the
        // step to RefreshUI.
        if (step == 0)
        {
            step = 1;
            _dialougeBoxtxt.text = _Guidetext[1];
        }
        _isUserHost = true;
        RefreshUI();
        _hostEventBtn.GetComponent<Image>().color = _defaultColor;
        _attendEventBtn.GetComponent<Image>().color = _disableColor;
        _createEventStep.SetActive(true);
        // With the create-event step shown, launch is step 3. The attendee view hides that step
        // and numbers launch as 2.
        _step3txt.text = "3. ";
    }

    private void OnAttendEventClicked()
    {
        if (step == 0)
        {
            step = 1;
            _dialougeBoxtxt.text = _Guidetext[1];
        }
        _isUserHost = false;
        RefreshUI();
        _hostEventBtn.GetComponent<Image>().color = _disableColor;
        _attendEventBtn.GetComponent<Image>().color = _defaultColor;
        _createEventStep.SetActive(false);
        _step3txt.text = "2. ";
    }

    private void OnDownloadBtnClick()
    {
        // Both outcomes hide the progress bar's parent, which UpdateProgress reveals. Only success
        // moves the step to 2 before refreshing.
        _gameItem.Download((result) =>
        {
            if (result)
            {
                _downloadProgressbar.transform.parent.gameObject.SetActive(false);
                step = 2;
                RefreshUI();
            }
            else
            {
                _downloadProgressbar.transform.parent.gameObject.SetActive(false);
                RefreshUI();
            }
        });
    }

    private void OnCreateEventClick()
    {
        // Saving HC_EVENT lets later refreshes, including those in later sessions, open the launch
        // step.
        step = 4;
        PlayerPrefs.SetInt(HC_EVENT, 1);
        RefreshUI();
        _hybridClassroomPage.OpenCreateEventTab();
    }

    private void LaunchBtn()
    {
        // Marked as played first, so the RefreshUI below already hides the dialogue.
        PlayerPrefs.SetInt(HC_PLAYED, 1);
        RefreshUI();

        // A pending update is installed instead of starting the game. Either way the game does not
        // start here, and a failed update leaves the update indicator shown.
        if (_gameItem.IsUpdateAvaiable())
        {
            _gameItem.UpdateGame((result) =>
            {
                if (result)
                {
                    _downloadProgressbar.transform.parent.gameObject.SetActive(false);
                    _updateIndicator.SetActive(false);
                    RefreshUI();
                }
                else
                {
                    _downloadProgressbar.transform.parent.gameObject.SetActive(false);
                    _updateIndicator.SetActive(true);
                    RefreshUI();
                }
            });
        }
        else
            _gameItem.PlayBtn();
    }

    public void UpdateProgress(float progress)
    {
        // Only positive progress reveals the bar, so a report of 0 changes the fill without
        // showing it.
        if (progress > 0)
        {
            _downloadProgressbar.transform.parent.gameObject.SetActive(true);
        }
        _downloadProgressbar.fillAmount = progress;
    }

    public void RefreshUI()
    {
        EnableDialougeBox();

        _isdownloadCompleted = _gameItem.IsDownloaded();
        _isEventCreated = LoadPlayerPrefs(HC_EVENT);


        if (_isdownloadCompleted)
        {
            if (_gameItem.IsUpdateAvaiable())
            {
                _updateIndicator.SetActive(true);
            }
            else
                _updateIndicator.SetActive(false);


            // Attendees need no event of their own, so the flag is set for this refresh only,
            // without saving it, and they go straight to step 3.
            if (!_isEventCreated && !_isUserHost)
            {
                _isEventCreated = true;
                step = 3;
            }
            if (_isEventCreated && _isUserHost)
                step = 4;

            if (_isEventCreated && !_isUserHost)
                step = 3;
        }

        _dialougeBoxtxt.text = _Guidetext[step];

        // Dimmed steps use 0.1 alpha on the dark theme and 0.5 on the light one.
        var alpha = Singleton<ThemeManager>.Instance.IsDarkThemeActive() ? 0.1f : 0.5f;


        if (_isdownloadCompleted)
        {
            step = 2;
            _stepGroup[0].alpha = alpha;
            _stepGroup[1].alpha = 1;
            _stepGroup[1].interactable = true;
            if (_isEventCreated)
            {
                _stepGroup[1].alpha = 1;
                _stepGroup[2].alpha = 1;
                _stepGroup[1].interactable = true;
                _stepGroup[2].interactable = true;
            }
            else
            {
                _stepGroup[1].alpha = 1;
                _stepGroup[2].alpha = alpha;
                _stepGroup[1].interactable = true;
                _stepGroup[2].interactable = false;
            }
        }
        else
        {
            _stepGroup[0].alpha = 1;
            _stepGroup[1].alpha = alpha;
            _stepGroup[2].alpha = alpha;
            _stepGroup[0].interactable = true;
            _stepGroup[1].interactable = false;
            _stepGroup[2].interactable = false;
        }
    }

    #endregion
    #region Private_Methods

    /// <summary>
    /// Returns true only for a stored 1. Any other stored number gives false, and a missing key
    /// gives defaultValue.
    /// </summary>
    private bool LoadPlayerPrefs(string key, bool defaultValue = false)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetInt(key) == 1;
        }

        return defaultValue;
    }

    public void OnThemeChanged(Theme theme)
    {
        RefreshUI();
    }

    public void DeteteGameBtn()
    {
        // Refreshes whatever the removal result, so the panel falls back to the download step once
        // IsDownloaded reports false.
        _gameItem.RemoveGame((sucess) =>
        {
            RefreshUI();
        });
    }
}

#endregion
