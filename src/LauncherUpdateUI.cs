/*
 * Drives the update progress window. Start runs an endless dot animation on the status text, and
 * UpdatePercentageText moves the bar and label. ErrorDownloadingUpdate stops the animation and
 * swaps in an error message with a close button.
 */
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LauncherUpdateUI : MonoBehaviour
{
    #region private_parameter

    private float updateInterval = 0.5f;

    private int _percentValue = -1;
    #endregion

    #region serilized_fields

    [SerializeField]
    private TextMeshProUGUI _statusText;

    [SerializeField]
    private TextMeshProUGUI _percentText;

    [SerializeField]
    private TextMeshProUGUI _errorText;

    [SerializeField]
    private GameObject _closeBtn;

    [SerializeField]
    private Image _progressBar;
    #endregion
    // Start is called before the first frame update
    private IEnumerator Start()
    {
        yield return StartCoroutine(UpdatingTextCoroutine());
    }

    private IEnumerator UpdatingTextCoroutine()
    {
        var builder = new StringBuilder("Updating");
        int dotCount = 0;

        while (true)
        {
            // Truncating to 8 characters keeps just "Updating", then 0 to 3 dots are added.
            // dotCount cycles 0, 1, 2, 3, 0 every 0.5 seconds.
            builder.Length = 8;
            for (int i = 0; i < dotCount; i++)
            {
                builder.Append('.');
            }
            _statusText.text = builder.ToString();
            dotCount = (dotCount + 1) % 4;
            yield return new WaitForSeconds(updateInterval);
        }
    }

    public void UpdatePercentageText(float newValue)
    {
        // Redraws only on a rise of at least one whole percent. Starting from -1, the first value
        // of 0 or more shows; after 41%, a value of 41.9 is skipped while 42.3 shows 42%.
        if(newValue >= _percentValue + 1)
        {
            _percentValue = (int)newValue;
            _progressBar.fillAmount = newValue / 100f;
            _percentText.text = $"{_percentValue}%";
        }
      
    }

    public void ErrorDownloadingUpdate()
    {
        StopAllCoroutines();
        _statusText.gameObject.SetActive(false);
        _errorText.gameObject.SetActive(true);
        _errorText.text = "Error occured while downloading updates.";
        _closeBtn.SetActive(true);
    }

    public void DestroyUI()
    {
        Destroy(gameObject);
    }
}
