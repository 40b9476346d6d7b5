using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace alter.learning
{
    /// <summary>
    /// Fetches the catalogue on start, spawns a tile per game with its saved selection, and hands
    /// the launcher updater and the hybrid classroom their parts. The selection is kept saved as
    /// LocalContentDataList.
    /// </summary>
    public class DownloadController : MonoBehaviour
    {
        #region Private_Fields
        private const string LOCAL_CONTENT_DATA = "LocalContentDataList";

        private const string HYBRID_CLASSROOM = "HybridClassroom";

        private LocalContentDataList _localContentDataList;
        #endregion

        #region Serilized_Fields
        [SerializeField] private ExplorePage _explorePage;

        [SerializeField] private HybridClassroomPage _hybridClassroomPage;
        #endregion

        public int SelectedGamesCount => _localContentDataList.LocalContents.Count(c => c.IsSelected);

        #region Unity_Callbacks
        private void Awake()
        {
            _localContentDataList = JsonConvert.DeserializeObject<LocalContentDataList>(PlayerPrefs.GetString(LOCAL_CONTENT_DATA, "{}"));
        }

        private void Start()
        {
            Singleton<APIManager>.Instance.GetRequest(Singleton<APIConfig>.Instance.GetEndpoint("catalogue"), null, OnCatalogueDownloaded,
                (error) => _explorePage.UpdateInformation("Could not load the games: " + error));
        }
        #endregion

        #region Public_Methods
        public void AddSelectedGame(Content content)
        {
            SetSelected(content, true);
        }

        public void RemoveSelectedGame(Content content)
        {
            SetSelected(content, false);
        }
        #endregion

        #region Private_Methods
        private void OnCatalogueDownloaded(byte[] data)
        {
            ContentMetadata metadata = JsonConvert.DeserializeObject<ContentMetadata>(Encoding.UTF8.GetString(data));
            metadata.SortGamesByName();
            foreach (Content content in metadata.AlterGames)
            {
                content.IsSelected = _localContentDataList.LocalContents.Any(c => c.GameNumber == content.gameNumber && c.IsSelected);
                ExploreItem exploreItem = _explorePage.SpawnItems(content, content.IsSelected);
                if (content.Category == HYBRID_CLASSROOM)
                {
                    _hybridClassroomPage.AddGame(content, exploreItem);
                }
            }
            UpdateInformation();
            Singleton<LauncherAutoUpdater>.Instance.SetUp(metadata);
        }

        private void SetSelected(Content content, bool isSelected)
        {
            content.IsSelected = isSelected;
            _localContentDataList.LocalContents.RemoveAll(c => c.GameNumber == content.gameNumber);
            _localContentDataList.LocalContents.Add(new LocalContentData { GameNumber = content.gameNumber, IsSelected = isSelected });
            PlayerPrefs.SetString(LOCAL_CONTENT_DATA, JsonConvert.SerializeObject(_localContentDataList));
            UpdateInformation();
        }

        private void UpdateInformation()
        {
            _explorePage.UpdateInformation(Singleton<SubscriptionManager>.Instance.MaxSelectedItems, SelectedGamesCount);
        }
        #endregion
    }
}
