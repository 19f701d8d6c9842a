/*
 * Holds the region name that the module registers its view into.
 */
namespace EyeProtect.Common
{
    public class Constant
    {
        public Constant()
        {
        }

        public static readonly string REGION_NAME = "EyeProtect";

    }
}
