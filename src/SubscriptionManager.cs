using UnityEngine;

/// <summary>
/// How many games the user has selected, and how many the user's plan allows.
/// </summary>
public class SubscriptionManager : MonoBehaviour
{
    public int SelectedItemsCount => Singleton<alter.learning.DownloadController>.Instance.SelectedGamesCount;

    public int MaxSelectedItems => Billing.PlanGames;
}
