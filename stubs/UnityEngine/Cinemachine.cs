// Stand-in for Cinemachine, written from the game's calls: the lens is a plain value and an impulse is recorded.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCameraBase : MonoBehaviour { }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens;
    }

    public class CinemachineImpulseSource : MonoBehaviour
    {
        /// <summary>The forces of the impulses asked for (host part).</summary>
        public readonly List<float> forces = new List<float>();

        public void GenerateImpulseWithForce(float force) => forces.Add(force);
    }
}
