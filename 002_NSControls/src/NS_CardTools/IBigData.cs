/*
 * Contract of two parameterless void methods: reportFlash and setIsOutView.
 */
namespace NS_CardTools
{
    public interface IBigData
    {
        void reportFlash();
        void setIsOutView();
    }
}
