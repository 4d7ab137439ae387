/*
 * One- and two-argument contracts for receiving a changed value.
 */
namespace ui.trackers.nodes
{
    public interface IValueChange<T1>
    {
        void ChangeValue(T1 value1);
    }
    public interface IValueChange<T1, T2>
    {
        void ChangeValue(T1 value1, T2 value2);
    }
}
