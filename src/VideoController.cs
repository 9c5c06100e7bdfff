/*
 * Plays the intro video, or the outro once after the game is finished, then initializes
 * NativesController and loads the intro scene. Awake calls StopLoadingScene on PopupManager. Start
 * picks the file and clears IsGamePassed, so the outro plays only once.
 */
using Assets.Scripts;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VideoController : MonoBehaviour
{
	[SerializeField]
	public MediaPlayerCtrl _mediaPlayerCtrl;

	private void Awake()
	{
		FindObjectOfType<PopupManager>().StopLoadingScene();
	}

	// Use this for initialization
	private void Start()
	{
		if (FindObjectOfType<UserData>().IsGamePassed)
		{
			FindObjectOfType<UserData>().IsGamePassed = false;
			_mediaPlayerCtrl.m_strFileName = "outroVideo.mp4";
		}
		else
		{
			_mediaPlayerCtrl.m_strFileName = "introVideo.mp4";
		}

		_mediaPlayerCtrl.OnEnd = OnIntroMovieEnd;
	}

	private void OnIntroMovieEnd()
	{
		FindObjectOfType<NativesController>().Init();
		SceneManager.LoadSceneAsync("IntroScene");
	}
}
