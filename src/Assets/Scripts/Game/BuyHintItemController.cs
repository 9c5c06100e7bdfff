/*
 * Caches the text, image and button components found under three serialized child objects, and
 * shows a product identifier as the title text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    public class BuyHintItemController : MonoBehaviour
    {
        [SerializeField] private GameObject _title;
        [SerializeField] private GameObject _icon;
        [SerializeField] private GameObject _action;
        private Text _titleLabel;
        private RawImage _iconImage;
        private Button _actionButton;
        private Text _actionText;
       

        void Awake()
        {
            _titleLabel = _title.GetComponentInChildren<Text>();
            _iconImage = _icon.GetComponentInChildren<RawImage>();
            _actionButton = _action.GetComponentInChildren<Button>();
            // The label is searched inside the button found on the line above, not directly under
            // _action, so that button must exist for this lookup to work.
            _actionText = _actionButton.GetComponentInChildren<Text>();
        }
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// This depends on Awake having already cached _titleLabel, and it writes the identifier as
        /// given, with no formatting.
        /// </summary>
        public void SetData(string productId)
        {
            _titleLabel.text = productId;
        }
    }
}
