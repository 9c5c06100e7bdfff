using UnityEngine;

namespace Assets.Scripts.Utils.Store
{
    /// <summary>
    /// The overlay shown while the store processes a purchase. StoreController only finds it.
    /// </summary>
    public class ProcessingScreenController : MonoBehaviour
    {
    }
}
