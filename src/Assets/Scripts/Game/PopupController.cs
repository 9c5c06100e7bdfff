/*
 * Shows one popup at a time by activating its object and remembering it, so HidePopup can
 * deactivate it again. A coroutine can fade the current popup's Image alpha from 0 to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    public class PopupController : MonoBehaviour
    {
        [SerializeField]
        GameObject _popupBuyHints;

        /// <summary>
        /// Set by InternalShowPopup; hiding expects it to be non-null.
        /// </summary>
        GameObject _currentPopup;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void ShowPopupBuyHints()
        {
            InternalShowPopup(_popupBuyHints);
        }

        public void HidePopup()
        {
            InternalHidePopup();
        }

        void InternalHidePopup()
        {
            _currentPopup.SetActive(false);
            // Cleared so the next show starts fresh.
            _currentPopup = null;
        }

        void InternalShowPopup(GameObject popup)
        {
            _currentPopup = popup;
            _currentPopup.SetActive(true);
        }

        IEnumerator ShowPopup()
        {
            Image blockerImage = _currentPopup.GetComponent<Image>();
            Color resetColor = blockerImage.color;
            resetColor.a = 0f;
            blockerImage.color = resetColor;

            // Alpha rises by the frame time each frame, reaching 1 after about one second.
            while (blockerImage.color.a < 1f)
            {
                Color displayColor = blockerImage.color;
                displayColor.a += Time.deltaTime;
                blockerImage.color = displayColor;
                yield return new WaitForEndOfFrame();
            }

            yield return null;
        }
    }
}
