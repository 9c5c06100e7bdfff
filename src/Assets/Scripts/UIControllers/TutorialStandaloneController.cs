using UnityEngine;

namespace Assets.Scripts.UIControllers
{
    /// <summary>
    /// The desktop tutorial; GameController only holds it in a field and never uses it.
    /// </summary>
    public class TutorialStandaloneController : MonoBehaviour
    {
    }
}
