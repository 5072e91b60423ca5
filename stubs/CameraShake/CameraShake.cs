// Stand-in for the CameraShake component (Thinksquirrel.CShake): only what the project's scripts call. Shake
// keeps the camera "shaking" for numberOfShakes swings at the given speed (scaled or real time); nothing moves.
using UnityEngine;

namespace Thinksquirrel.CShake
{
    public class CameraShake : MonoBehaviour
    {
        public int numberOfShakes = 2;
        public Vector3 rotationAmount = new Vector3(1f, 1f, 0f);
        public float speed = 60f;
        public float decay = 0.2f;
        public bool multiplyByTimeScale = true;

        float shakeTimeLeft;

        public void Shake()
        {
            shakeTimeLeft = numberOfShakes * 2f * Mathf.PI / Mathf.Max(speed, 0.001f);
        }

        public bool IsShaking() { return shakeTimeLeft > 0f; }

        void Update()
        {
            if (shakeTimeLeft > 0f) shakeTimeLeft -= multiplyByTimeScale ? Time.deltaTime : Time.unscaledDeltaTime;
        }
    }
}
