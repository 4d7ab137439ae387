/*
 * Root node whose value is set from outside; Set marks a settled node as modified and queues it,
 * so the next Tick passes the change on to dependents.
 */
namespace core.x.prop
{
    public class AVar<T> : Prop<T>
    {
        public AVar(T value = default)
        {
            Set(value);
            AddRoot(this);
        }

        public static AVar<T> New(T value = default)
        {
            return new AVar<T>(value);
        }

        public void Set(T value)
        {
            Value = value;
            if (State == NodeState.Valid)
            {
                Touch(NodeState.Modified, false);
                AddToModified(this);
            }
        }

        public static AVar<T> New()
        {
            return new AVar<T>(default);
        }
    }
}
