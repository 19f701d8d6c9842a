/*
 * Keeps one process-wide static container reference, null until something assigns it.
 */
namespace NS_CardContainer
{
    public static class ContainerData
    {
        public static ICardContainer g_container = null;
    };
}
