using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// The home screen (IntroScene): an intro ad unless ads are removed, and Play, which starts the
    /// intro level until it is passed, then opens the map last played.
    /// </summary>
    public class IntroController : MonoBehaviour
    {
        public Button PlayButton;

        private UserData _userData;
        private PopupManager _popupManager;

        private void Awake()
        {
            PlayButton.onClick.AddListener(OnPlay);
        }

        private void Start()
        {
            _userData = FindObjectOfType<UserData>();
            _popupManager = FindObjectOfType<PopupManager>();
            _popupManager.StopLoadingScene();

            if (!_userData.AdsRemoved)
            {
                StartCoroutine(FindObjectOfType<HeyzapController>().ShowIntroInterstitialAd());
            }
        }

        public void OnPlay()
        {
            _popupManager.ShowLoadingScene(string.Empty);
            if (_userData.IsIntroLevelPassed == 0)
            {
                SceneManager.LoadSceneAsync("GameScene");
            }
            else if (_userData.IsChristmasMap)
            {
                SceneManager.LoadSceneAsync("ChristmasMapScene");
            }
            else
            {
                SceneManager.LoadSceneAsync("MapScene");
            }
        }
    }
}
