/*
 * Spins the object and bobs it up and down forever, using two endlessly repeating PrimeTween
 * tweens started once.
 */
using PrimeTween;
using UnityEngine;

namespace Code.Gameplay.Coin
{
    public class Coin : MonoBehaviour
    {
        public Vector3 rotationAngle = new(0, 360, 0);
        public float rotationDuration = 10f;
        
        public float amplitude = 0.5f;
        public float cycleDuration = 2f;
        
        private void Start()
        {
            Tween.LocalEulerAngles(transform, Vector3.zero, rotationAngle, rotationDuration, Ease.Linear, -1);
            // Each yoyo leg lasts half of cycleDuration, so 2 s gives 1 s rising and 1 s falling.
            Tween.LocalPositionY(transform, transform.localPosition.y + amplitude, cycleDuration / 2f, Ease.InOutSine, -1, CycleMode.Yoyo);
        }
    }
}
