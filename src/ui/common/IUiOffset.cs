/*
 * Contract for UI elements that shift themselves by a padding amount.
 */
namespace ui.common
{
    public interface IUiOffset
    {
        void Offset(float pad);
    }
}
