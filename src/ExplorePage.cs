/*
 * Builds and tracks the explore grid. SpawnItems instantiates one ExploreItem per Content under
 * _parent, starts a download of its image and records it in _exploreItems, which every other
 * method iterates. Lookups, bulk deselection and reordering reach only items spawned through this
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class ExplorePage : MonoBehaviour
{
    [SerializeField] private ExploreItem _exploreItemPrefab;
    [SerializeField] private Transform _parent;
    [SerializeField] private TextMeshProUGUI _informationUI;
    [SerializeField] private string _information;

    private List<ExploreItem> _exploreItems = new List<ExploreItem>();

    public ExploreItem SpawnItems(Content content, bool isSelected)
    {
        ExploreItem exploreItem = Instantiate(_exploreItemPrefab, _parent);
        Singleton<APIManager>.Instance.GetRequest(content.ImageURL, null, (onsucess) =>
        {
            exploreItem.SetImage(ImageLoader.OnImageDownloadSuccess(onsucess));
        });
        exploreItem.Setup(content, isSelected);
        _exploreItems.Add(exploreItem);
        return exploreItem;
    }

    public ExploreItem GetExploreItemByContent(Content content)
    {
        foreach (ExploreItem exploreItem in _exploreItems)
        {
            // Compares by reference, not Content.Equals, so a different Content object with the
            // same GameName is not found and null is returned.
            if (exploreItem.GetContent() == content)
            {
                return exploreItem;
            }
        }

        return null;
    }

    public void ClearAllExploreItemSelections()
    {
        Debug.Log("Clear all Items Selection");
        foreach (ExploreItem exploreItem in _exploreItems)
        {
            exploreItem.ForceToggleOff();
        }
    }

    
    public void UpdateInformation(int maxvalue,int value)
    {
        // Shows remaining slots: maxvalue 5 and value 2 give "<_information> 3 of 5".
        _informationUI.SetText($"{_information} {maxvalue - value} of {maxvalue}");
    }

    public void UpdateInformation(string text)
    {
        _informationUI.SetText(text);
    }

    public void SortExploreItems()
    {
        // Orders by GameObject name, which Setup sets to GameName; OrderBy is stable and uses the
        // default culture-sensitive string comparison. SetSiblingIndex then moves each tile so the
        // on-screen order matches the list.
        _exploreItems = _exploreItems.OrderBy(item => item.gameObject.name).ToList();

        for (int i = 0; i < _exploreItems.Count; i++)
        {
            _exploreItems[i].transform.SetSiblingIndex(i);
        }
    }
}
