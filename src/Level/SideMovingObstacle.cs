/*
 * Sweeps the object back and forth across the x axis between -range and range, turning it to face
 * its direction of travel at each end.
 */
using UnityEngine;

namespace Code.Gameplay.Level
{
    public class SideMovingObstacle : MonoBehaviour
    {
        [SerializeField] private float range = 7f;
        public float speed = 10f;
        private bool _movingRight;

        private void Start()
        {
            // Objects starting left of x 0 head right first and the rest head left, so each begins
            // moving toward the far side.
            _movingRight = transform.position.x < 0;
            UpdateRotation();
        }

        private void Update()
        {
            float moveStep = speed * Time.deltaTime;
            transform.Translate(Vector3.forward * moveStep);

            // Movement is along local forward, and the ±90° yaw points that forward along +x or
            // -x; with range 7 and speed 10, one crossing takes 1.4 s.
            if (_movingRight && transform.position.x >= range)
            {
                _movingRight = false;
                UpdateRotation();
            }
            else if (!_movingRight && transform.position.x <= -range)
            {
                _movingRight = true;
                UpdateRotation();
            }
        }

        private void UpdateRotation()
        {
            transform.rotation = Quaternion.Euler(0f, _movingRight ? 90f : -90f, 0f);
        }
    }
}
