/*
 * Declares a parameterless delegate type, ChangeVM, that returns nothing.
 */
namespace VelveNia.FirstClass
{
    public delegate void ChangeVM();
}
