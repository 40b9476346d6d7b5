using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The signed-in user, as the sign-in scene leaves it in PlayerPrefs. Logging out forgets the user
/// and goes back to sign-in.
/// </summary>
public class LoginManager : MonoBehaviour
{
    #region Public_Fields
    public const string USER_ID = "USER_ID";
    public const string USER_NAME = "USER_NAME";
    public const string USER_EMAIL = "USER_EMAIL";
    public const string USER_NICKNAME = "USER_NICKNAME";
    private const string LOGIN_SCENE = "Login";
    #endregion

    public string UserId => PlayerPrefs.GetString(USER_ID);
    public string UserName => PlayerPrefs.GetString(USER_NAME);
    public string UserEmail => PlayerPrefs.GetString(USER_EMAIL);
    public string UserNickname => PlayerPrefs.GetString(USER_NICKNAME);

    private void Start()
    {
        FindObjectOfType<HeaderPannel>().LoadProfilePic(UserId);
    }

    public void LogOut()
    {
        foreach (string key in new[] { USER_ID, USER_NAME, USER_EMAIL, USER_NICKNAME })
        {
            PlayerPrefs.DeleteKey(key);
        }
        SceneManager.LoadScene(LOGIN_SCENE);
    }
}
