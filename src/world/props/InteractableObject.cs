/*
 * Component with a single serialized debug key and no behavior.
 */
using UnityEngine;

namespace world.props
{
    public class InteractableObject : MonoBehaviour
    {
        [SerializeField] private string debugKey;
    }
}
