using NS_Controls;

namespace NS_CardTools
{
    public class BigData
    {
        /// <summary>
        /// The card's footprint as reports carry it: "1*2", "2*2" or "2*4", else the type's name.
        /// </summary>
        public static string GetType1(enumCardType type)
        {
            switch (type)
            {
                case enumCardType.ACard:
                    return "1*2";
                case enumCardType.BCard:
                    return "2*2";
                case enumCardType.CCard:
                    return "2*4";
                default:
                    return type.ToString();
            }
        }
    }
}
