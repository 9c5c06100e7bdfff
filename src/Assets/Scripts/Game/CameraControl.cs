/*
 * Frames a group of target transforms with an orthographic camera. GetAdjustedPosition stores the
 * list, finds the two active targets farthest apart and returns their midpoint. While doing so it
 * passes their distance to SetCameraOrthographicSize, which picks a camera size and a fog height
 * from fixed distance bands. The bands differ for wide and narrow aspect ratios. The returned
 * point is handed back to the caller rather than applied to the camera here.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Game
{
    public class CameraControl : MonoBehaviour
    {
        public Camera CameraObject;
        public Transform Fog;
        private List<Transform> _targets;
        private float _normalFieldOfView = 14f;

        /// <summary>
        /// Compares every ordered pair of active targets and keeps the pair with the greatest
        /// distance. Both ends start at _targets[0], so with one active target, or all targets at
        /// one spot, the result is _targets[0]'s position with magnitude 0. An empty list throws at
        /// the first index.
        /// </summary>
        private Vector3 CalculateAdjustedPosition()
        {
            var distance = 0f;
            var farthestTargetA = _targets[0];
            var farthestTargetB = _targets[0];
            for (var i = 0; i < _targets.Count; i++)
            {
                if (!_targets[i].gameObject.activeSelf)
                {
                    continue;
                }

                for (var j = 0; j < _targets.Count; j++)
                {
                    if (!_targets[j].gameObject.activeSelf)
                    {
                        continue;
                    }

                    var testDistance = Vector3.Distance(_targets[i].position, _targets[j].position);
                    // The strict greater-than keeps the first pair found on ties; each pair is
                    // tested twice, once in each order.
                    if (testDistance > distance)
                    {
                        distance = testDistance;
                        farthestTargetA = _targets[i];
                        farthestTargetB = _targets[j];
                    }
                }
            }

            var targetDirection = farthestTargetB.position - farthestTargetA.position;
            // Midpoint of the farthest pair: A at (0,0,0) and B at (4,0,2) give (2,0,1), with a
            // magnitude of about 4.47 passed on below.
            var adjustedPosition = farthestTargetA.position + (0.5f * targetDirection);

            // Resizing the camera is a side effect of computing the position, so every call to
            // GetAdjustedPosition also updates the zoom and the fog.
            SetCameraOrthographicSize(CameraObject.aspect, targetDirection.magnitude);

            return adjustedPosition;
        }

        public Vector3 GetAdjustedPosition(List<Transform> targets)
        {
            // Only the reference is kept, and each call replaces the list used before.
            _targets = targets;
            return CalculateAdjustedPosition();
        }

        /// <summary>
        /// Bands are checked in rising order with strict less-than, so a distance of exactly 6
        /// falls in the 6 to 7.5 band. At 12 or more no branch matches, and both the size and the
        /// fog keep their previous values. An aspect above 1.4, such as 16:9 (about 1.78), gets a
        /// smaller size and higher fog per band than 4:3 (about 1.33).
        /// </summary>
        public void SetCameraOrthographicSize(float aspect, float longestMagnitude)
        {
            if (aspect > 1.4f)
            {
                if (longestMagnitude < 3)
                {
                    // Only the fog's local y is set; its x and z are copied from its current
                    // position.
                    Fog.localPosition = new Vector3(Fog.localPosition.x, 0.5f, Fog.localPosition.z);
                    CameraObject.orthographicSize = 3;
                }
                else if (longestMagnitude < 6)
                {
                    Fog.localPosition = new Vector3(Fog.localPosition.x, 0.2f, Fog.localPosition.z);
                    CameraObject.orthographicSize = 3.2f;
                }
                else if (longestMagnitude < 7.5f)
                {
                    Fog.localPosition = new Vector3(Fog.localPosition.x, -0.1f, Fog.localPosition.z);
                    CameraObject.orthographicSize = 3.6f;
                }
                else if (longestMagnitude < 9)
                {
                    Fog.localPosition = new Vector3(Fog.localPosition.x, -0.5f, Fog.localPosition.z);
                    CameraObject.orthographicSize = 4f;
                }
                else if (longestMagnitude < 12)
                {
                    Fog.localPosition = new Vector3(Fog.localPosition.x, -1f, Fog.localPosition.z);
                    CameraObject.orthographicSize = 4.3f;
                }
            }
            else
            {
                if (longestMagnitude < 3)
                {
                    Fog.localPosition = new Vector3(Fog.localPosition.x, 0.5f, Fog.localPosition.z);
                    CameraObject.orthographicSize = 3;
                }
                else if (longestMagnitude < 6)
                {
                    Fog.localPosition = new Vector3(Fog.localPosition.x, 0.2f, Fog.localPosition.z);
                    CameraObject.orthographicSize = 3.3f;
                }
                else if (longestMagnitude < 7.5f)
                {
                    Fog.localPosition = new Vector3(Fog.localPosition.x, -0.3f, Fog.localPosition.z);
                    CameraObject.orthographicSize = 3.8f;
                }
                else if (longestMagnitude < 9)
                {
                    Fog.localPosition = new Vector3(Fog.localPosition.x, -0.8f, Fog.localPosition.z);
                    CameraObject.orthographicSize = 4.3f;
                }
                else if (longestMagnitude < 12)
                {
                    Fog.localPosition = new Vector3(Fog.localPosition.x, -1.5f, Fog.localPosition.z);
                    CameraObject.orthographicSize = 5f;
                }

            }
        }
    }
}
