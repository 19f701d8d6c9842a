/*
 * An empty class with no members, so its instances carry no data.
 */
namespace TransferStation.Models
{
    public class OpenModel
    {
    }
}
