/*
 * Shows a Spine splash animation, then opens the first real scene. Awake hides the splash and
 * resets time settings. Start sets the language and starts a coroutine that plays the splash after
 * 0.5 s. Update polls track 0 until it has no current entry, then starts LoadIntro once. LoadIntro
 * opens the intro movie on the first run, otherwise initialises NativesController and opens the
 * intro scene.
 */
using Assets.Scripts.Utils;
using I2.Loc;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Game
{
    public class SplashController : MonoBehaviour
    {
        public SkeletonAnimation Splash;

        float _counter = 0f;
        bool _splashAnimationStarted;
        bool _splashAnimationDone;

        private void Awake()
        {
            Application.backgroundLoadingPriority = ThreadPriority.Low;
            // Resets time scale to 1 in case a previous scene changed it, so WaitForSeconds runs
            // at normal speed.
            Time.timeScale = 1f;
            Splash.gameObject.SetActive(false);

            _splashAnimationStarted = false;
            _splashAnimationDone = false;
        }

        void Start()
        {
            SetLanguage();
            StartCoroutine("PlaySplashAnimation");
        }

        private void Update()
        {
            if (!_splashAnimationStarted || Splash == null)
            {
                return;
            }

            Spine.TrackEntry currentSpineAnimation = Splash.state.GetCurrent(0);
            // Waits while track 0 still has an entry; the done flag makes LoadIntro start only
            // once.
            if (currentSpineAnimation != null ||
                _splashAnimationDone)
            {
                return;
            }


            _splashAnimationDone = true;
            StartCoroutine("LoadIntro");
        }

        System.Collections.IEnumerator PlaySplashAnimation()
        {
            yield return new WaitForSeconds(0.5f);
            Splash.state.SetAnimation(0, "animation", false);
            Splash.gameObject.SetActive(true);
            _splashAnimationStarted = true;
        }

        public System.Collections.IEnumerator LoadIntro()
        {
            yield return new WaitForSeconds(0.5f);

            UserData userData = FindObjectOfType<UserData>();

            // The watched flag is set before the movie scene loads.
            if (!userData.IsIntroVideoWatched)
            {
                userData.IsIntroVideoWatched = true;
                SceneManager.LoadSceneAsync("IntroMovieScene");
            }
            else
            {
                FindObjectOfType<NativesController>().Init();
                SceneManager.LoadSceneAsync("IntroScene");
            }

        }

        private void SetLanguage()
        {         
            string language = Application.systemLanguage.ToString();

            // The system language's enum name is used if the localisation has it; otherwise
            // English.
            language = (LocalizationManager.HasLanguage(language, true, true)) ? language : "English";
            LocalizationManager.CurrentLanguage = language;
        }
    }
}
