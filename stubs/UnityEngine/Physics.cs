// A plain stand-in for the Unity engine's physics and animation, not the engine: boxes on the ground
// plane y = 0, and an animator that only holds its controller.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        /// <summary>A box standing on the transform's position, centred on it in x and z.</summary>
        public Vector3 size = new(1, 1, 1);
        public bool isTrigger;

        internal bool Overlaps(Vector3 at, Collider other)
        {
            var p = other.transform.position;
            return System.Math.Abs(at.x - p.x) * 2 < size.x + other.size.x
                && System.Math.Abs(at.z - p.z) * 2 < size.z + other.size.z
                && at.y < p.y + other.size.y && p.y < at.y + size.y;
        }
    }

    public class CharacterController : Collider
    {
        private HashSet<Collider> _touching = new();

        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        public void Move(Vector3 motion)
        {
            var from = transform.position;
            var to = from + motion;
            isGrounded = to.y <= 0f;
            to.y = System.Math.Max(to.y, 0f);
            var others = Engine.Scene.SelectMany(o => o.Components).OfType<Collider>().Where(c => c != this).ToList();
            if (others.Any(c => !c.isTrigger && Overlaps(to, c)))
                to = new Vector3(from.x, to.y, from.z);
            transform.position = to;
            velocity = (to - from) * (1f / Time.deltaTime);

            var touching = others.Where(c => c.isTrigger && Overlaps(to, c)).ToHashSet();
            foreach (var entered in touching.Except(_touching))
                foreach (var behaviour in gameObject.Components.OfType<MonoBehaviour>().ToList())
                    Engine.Call(behaviour, "OnTriggerEnter", entered);
            _touching = touching;
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Animator : Component
    {
        public RuntimeAnimatorController runtimeAnimatorController;
    }
}
