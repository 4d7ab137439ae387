// Engine stand-in: navigation components. NavMeshAgent.Move moves the transform; BuildNavMesh does nothing.
using UnityEngine;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped { get; set; }

        /// <summary>
        /// Unlike Unity's agent, the offset is not constrained to the NavMesh.
        /// </summary>
        public void Move(Vector3 offset) => transform.position += offset;
    }

    public class NavMeshObstacle : Behaviour { }

    public class NavMeshSurface : Behaviour
    {
        public void BuildNavMesh() { }
    }
}

namespace NavMeshPlus.Components
{
    public class NavMeshSurface : UnityEngine.AI.NavMeshSurface { }
}
