namespace PriteRa.Common
{
    /// <summary>
    /// Result codes of the audio service calls (RpcClient.dll); 0 is success.
    /// </summary>
    enum Errors
    {
        ERROR_SUCCESS = 0
    }
}
