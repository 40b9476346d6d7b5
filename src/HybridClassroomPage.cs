/*
 * Shows the details page for one game. AddGame stores the content, passes it to the game item and
 * shows its description. Each enable fills the media carousel from whatever content AddGame last
 * stored. OpenCreateEventTab hides the page behind a full-screen web view built from the logged-in
 * user's nickname.
 */
using TMPro;
using UnityEngine;

public class HybridClassroomPage : MonoBehaviour
{
    #region Serilized_Fields

    [SerializeField]
    private MyGameItem _Item;

    [SerializeField]
    private MediaCarouselExample _carouselDataFiller;

    [SerializeField]
    private GameObject _arrow;

    [SerializeField]
    private TextMeshProUGUI _gameDescription;
    #endregion

    #region Private_Fields
    private Content _content;

    public float interval = 2f;

    [SerializeField]
    private FullScreenWebView _fullScreenWebView;
    #endregion

    #region Public_Methods
    public void AddGame(Content content, ExploreItem exploreItem)
    {
        _content = content;
        _Item.Setup(content, exploreItem);
        _gameDescription.text = content.Description;
    }

    private void OnEnable()
    {
        StartCoroutine(_carouselDataFiller.FillMediaItemsRandomly(null, _content));
    }

    #endregion
    #region Private_Methods

    public void OpenCreateEventTab()
    {
        string url = "https://connect.school-portal.example/members/" + Singleton<LoginManager>.Instance.UserNickname + "/create-event/";
        // Reactivating the page when the view closes runs OnEnable again, which refills the
        // carousel.
        _fullScreenWebView.EnableWebView(url, () =>
        {
            gameObject.SetActive(true);
        });
        gameObject.SetActive(false);
    }
    #endregion
}
