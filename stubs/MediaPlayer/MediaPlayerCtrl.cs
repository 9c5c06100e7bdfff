// Stands for the video player plugin's component (MediaPlayerCtrl), a device: nothing is shown; once a
// file is set it plays for a placeholder length of game time, then calls OnEnd.
using System;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public const float PlaceholderLength = 2f;

    public string m_strFileName;
    public Action OnEnd;

    private float _played;
    private bool _ended;

    private void Update()
    {
        if (string.IsNullOrEmpty(m_strFileName) || _ended)
        {
            return;
        }
        if (_played == 0f)
        {
            Debug.Log("MediaPlayerCtrl plays " + m_strFileName);
        }
        _played += Time.deltaTime;
        if (_played >= PlaceholderLength)
        {
            _ended = true;
            if (OnEnd != null)
            {
                OnEnd();
            }
        }
    }
}
