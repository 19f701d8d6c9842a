/*
 * Tells whether a transfer tile shows a send or a receive.
 */
namespace DalleDex.Items
{
    public enum TransferState
    {
        SEND,
        RECIEVE
    }
}
