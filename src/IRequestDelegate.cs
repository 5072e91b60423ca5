/// <summary>
/// Receives the result of the request RequestHandler is running for it (RequestHandler.del).
/// </summary>
public interface IRequestDelegate
{
    void RequestSuccess(string responseText = "");
    void RequestError(string error, int statusCode);
}
