/*
 * Six operation kinds, from shake to drag-in, valued from zero in declaration order.
 */
namespace TransferStation.Models
{
    public enum OperationType
    {
        SHAKE,
        DRAGOUT,
        SEND,
        RECIEVE,
        QUICK,
        DRAGIN
    }
}
