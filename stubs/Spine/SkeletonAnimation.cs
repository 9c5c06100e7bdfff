// Stands for the Spine runtime's Unity component (Spine.Unity.SkeletonAnimation): nothing is drawn;
// each frame it moves its animation state on by the frame's game time.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public Spine.AnimationState state = new Spine.AnimationState();

        private void Update()
        {
            state.Update(Time.deltaTime);
        }
    }
}
