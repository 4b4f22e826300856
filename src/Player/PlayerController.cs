/*
 * Drives a three-lane runner through a CharacterController. Each frame Update reads lane and jump
 * keys, builds a move that always advances at forwardSpeed, eases sideways toward the chosen lane
 * and applies gravity, then checks for death and counts down the coin bonus. Trigger contacts kill
 * the player, collect coins or start double coins. Death freezes all movement and raises
 * OnPlayerDeath.
 */
using UnityEngine;
using Code.UI;

namespace Code.Gameplay.Player
{
    public class PlayerController : MonoBehaviour
    {
        [SerializeField] private Animator animator;
        [SerializeField] private RuntimeAnimatorController runController;
        [SerializeField] private RuntimeAnimatorController jumpController;

        [SerializeField] private float forwardSpeed = 10f;
        [SerializeField] private float maxSpeed = 40f;
        [SerializeField] private float laneDistance = 5f;
        [SerializeField] private float jumpForce = 11f;
        [SerializeField] private float gravity = 20f;
        
        /// <summary>
        /// Lanes are numbered 0, 1 and 2 with 1 as the centre; key presses clamp the value to that
        /// range.
        /// </summary>
        private int _targetLane = 1;
        private CharacterController _controller;
        private Vector3 _direction;
        
        public System.Action OnPlayerDeath;
        private bool _isDead = false;
        
        private bool _isDoubleCoins = false;
        private float _bonusTimer = 0f;

        private void Start()
        {
            _controller = GetComponent<CharacterController>();
        }

        private void Update()
        {
            if (_isDead) return;

            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
            {
                _targetLane = Mathf.Min(_targetLane + 1, 2);
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
            {
                _targetLane = Mathf.Max(_targetLane - 1, 0);
            }

            // With an unrotated player this is the current position with x set to 0, the centre
            // lane; the switch below offsets x by one laneDistance for the side lanes.
            Vector3 targetPosition = transform.position.z * transform.forward + transform.position.y * transform.up;

            switch (_targetLane)
            {
                case 0: targetPosition += Vector3.left * laneDistance; break;
                case 2: targetPosition += Vector3.right * laneDistance; break;
            }

            if (_controller.isGrounded)
            {
                // A small downward speed while grounded keeps the controller pressed into the
                // floor so it keeps reporting ground contact.
                _direction.y = -1f;

                if (Input.GetKeyDown(KeyCode.Space))
                {
                    animator.runtimeAnimatorController = jumpController;
                    // The jump speed then falls by gravity each airborne second: 11 against 20
                    // reaches its peak after 0.55 s.
                    _direction.y = jumpForce;
                }
                else
                {
                    animator.runtimeAnimatorController = runController;
                }
            }
            else
                _direction.y -= gravity * Time.deltaTime;

            _direction.z = forwardSpeed;

            Vector3 deltaVector = targetPosition - transform.position;
            // The sideways step is capped at 25 units per second, and the clamp stops it at the
            // remaining distance, so it never overshoots; at 60 fps one 5-unit lane change takes
            // about 12 frames.
            Vector3 moveDirection = deltaVector.normalized * (25f * Time.deltaTime);
            float moveX = Mathf.Clamp(deltaVector.x, -moveDirection.magnitude, moveDirection.magnitude);
            Vector3 moveVector = new Vector3(moveX, _direction.y * Time.deltaTime, _direction.z * Time.deltaTime);

            _controller.Move(moveVector);
            
            CheckForDeath();
            HandleBonusTimer();
        }

        /// <summary>
        /// Adds amount but never exceeds maxSpeed: from 10 in steps of 1.2 the cap of 40 is reached
        /// on the 25th call.
        /// </summary>
        public void IncreaseSpeed(float amount)
        {
            if (forwardSpeed < maxSpeed)
            {
                forwardSpeed = Mathf.Min(forwardSpeed + amount, maxSpeed);
            }
        }
        
        private void OnTriggerEnter(Collider other)
        {
            // The tags are checked independently, so a dead player can still pick up a coin in the
            // same trigger event.
            if (other.CompareTag("Obstacle"))
            {
                Die();
            }
            
            if (other.CompareTag("Coin"))
            {
                // Double coins are paid by calling AddCoin twice rather than passing a count.
                int coinsToAdd = _isDoubleCoins ? 2 : 1;
                for (int i = 0; i < coinsToAdd; i++)
                {
                    GameplayController.Instance.AddCoin();
                }
                Destroy(other.gameObject);
            }

            if (other.CompareTag("BonusX2"))
            {
                // Another pickup resets the timer to 10 s instead of adding to what remains.
                ActivateDoubleCoins(10f);
                Destroy(other.gameObject);
            }
        }
        
        private void ActivateDoubleCoins(float duration)
        {
            _isDoubleCoins = true;
            _bonusTimer = duration;
        }

        private void HandleBonusTimer()
        {
            if (_bonusTimer > 0)
            {
                _bonusTimer -= Time.deltaTime;
                if (_bonusTimer <= 0)
                {
                    _isDoubleCoins = false;
                }
            }
        }

        private void CheckForDeath()
        {
            if (_isDead)
                return;

            // Forward velocity near zero means something is blocking the run; the first second
            // after a level load is skipped, while the controller has not yet gained speed.
            if (Time.timeSinceLevelLoad > 1f && _controller.velocity.z <= 0.1f)
            {
                Die();
            }
        }

        private void Die()
        {
            _isDead = true;
            // Zeroing the speed and direction together with _isDead makes Update return early, so
            // the player stays in place after death.
            forwardSpeed = 0;
            _direction = Vector3.zero;
            OnPlayerDeath?.Invoke();
        }
    }
}
