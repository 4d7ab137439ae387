/*
 * Enumerates three node states, implicitly numbered 0 to 2 in order.
 */
namespace core.x.prop
{
    public enum NodeState
    {
        Valid, 
        Modified,
        Unknown
    }
}
