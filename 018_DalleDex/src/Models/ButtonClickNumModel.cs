/*
 * Holds one integer counter for each of six buttons: history, clipboard, minimize and three kinds
 * of delete.
 */
namespace TransferStation.Models
{
    public class ButtonClickNumModel
    {
        public int History { get; set; }

        public int ClipBoard { get; set; }

        public int Minimize { get; set; }

        public int DeleteAll { get; set; }

        public int DeleteSelected { get; set; }

        public int DeleteSingle { get; set; }
    }
}
