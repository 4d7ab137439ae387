/*
 * Three inventory transfer actions, implicitly numbered 0 to 2.
 */
namespace ui.gameInterface.inventory
{
    public enum TransferActionType
    {
        Give,
        Take,
        Throw
    }
}
