/*
 * Contract for UI that can be shown, hidden, or flipped between them.
 */
namespace ui.inventory
{
    public interface IAppearHideToggle
    {
        void Appear();

        void Hide();

        void Toggle();
    }
}
