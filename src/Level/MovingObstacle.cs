/*
 * Moves the object along its own forward axis at speed units per second, every frame.
 */
using UnityEngine;

namespace Code.Gameplay.Level
{
    public class MovingObstacle : MonoBehaviour
    {
        public float speed = 5f;

        private void Update()
        {
            transform.Translate(Vector3.forward * (speed * Time.deltaTime));
        }
    }
}
