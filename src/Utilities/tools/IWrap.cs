/*
 * Declares conversion of an object to and from a JSON string.
 */
namespace Utilities.tools
{
    public interface IWrap
    {
        string ToJson();
        object FromJson(string config);
    }
}
