using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the user to confirm. Either button closes the popup and runs its action, if it has one.
/// </summary>
public class ConfirmationPopup : MonoBehaviour
{
    #region Serilized_Fields
    [SerializeField] private TextMeshProUGUI _message1;
    [SerializeField] private TextMeshProUGUI _message2;
    [SerializeField] private Button _confirmBtn;
    [SerializeField] private Button _cancelBtn;
    #endregion

    #region Public_Methods
    public void Show(string message1, string message2, Action onConfirm, Action onCancel)
    {
        _message1.text = message1;
        _message2.text = message2;
        _message2.gameObject.SetActive(message2 != null);
        _confirmBtn.onClick.AddListener(() => Close(onConfirm));
        _cancelBtn.onClick.AddListener(() => Close(onCancel));
    }

    public void Show(string message, Action onConfirm, Action onCancel)
    {
        Show(message, null, onConfirm, onCancel);
    }
    #endregion

    #region Private_Methods
    private void Close(Action action)
    {
        Destroy(gameObject);
        action?.Invoke();
    }
    #endregion
}
