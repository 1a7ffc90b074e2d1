/*
 * Defines the single hook that cuts a decoded message out of buffered bytes.
 */
namespace Mirorel.Net
{
    public interface IMessageFormatter
    {
        object Deserialize(FormatArgs args);
    }
}
