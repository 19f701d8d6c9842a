/*
 * Declares DevFeatureVM as an empty class with no members or behavior.
 */
namespace VelveNia.ViewModels
{
    class DevFeatureVM
    {
    }

}
