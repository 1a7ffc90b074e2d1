/*
 * Sends requests and routes each RequestResult back to its pending request.
 */
namespace Mirorel.RPC
{
    public interface IRequestHandler
    {
        SendRequestStatus SendRequest(Request request);
        void SetResult(RequestResult result);
    }
}
