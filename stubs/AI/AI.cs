// Engine stand-in: navigation components. NavMeshAgent.Move moves the transform; BuildNavMesh does nothing.
using UnityEngine;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120;
        public bool updateRotation = true;
        public bool isStopped { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 destination { get; private set; }

        public void Move(Vector3 offset) => transform.position += offset;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            isStopped = false;
            return true;
        }

        public void Warp(Vector3 newPosition) => transform.position = newPosition;
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving;
    }

    public class NavMeshSurface : Behaviour
    {
        public void BuildNavMesh() { }
    }
}

namespace NavMeshPlus.Components
{
    public class NavMeshSurface : UnityEngine.AI.NavMeshSurface { }
}
