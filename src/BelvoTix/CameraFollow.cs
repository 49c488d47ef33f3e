/*
 * Moves the camera each frame toward the followed transform with smooth damping, and does nothing
 * while no target is set.
 */
using UnityEngine;
namespace BelvoTix
{
    public class CameraFollow : MonoBehaviour
    {
        public Transform m_TankToFollowTransform;              // Reference to the transform of the tank to follow.
        [SerializeField]
        protected float m_DampTime = 0.2f;                 // Approximate time for the camera to refocus.
        [SerializeField]
        protected float m_ForwardThreshold;
        private Vector3 m_MoveVelocity;                    // Reference velocity for the smooth damping of the position.


        private void Start()
        {

        }

        private void Update()
        {
            FollowTank();
        }

        private void FollowTank()
        {
            if (m_TankToFollowTransform == null)
                return;
            // 玩家所在的位置  
            Vector3 follow = m_TankToFollowTransform.position;
            // All three coordinates are copied, so the camera also takes the target's z.
            Vector3 final = new Vector3(follow.x, follow.y, follow.z);

            // Unscaled delta time keeps the damping moving when Time.timeScale is zero. The
            // infinite max speed leaves m_DampTime as the only limit on how fast the camera
            // catches up.
            transform.position = Vector3.SmoothDamp(transform.position, final,
                ref m_MoveVelocity, m_DampTime,
                Mathf.Infinity, Time.unscaledDeltaTime);
        }
    }
}
