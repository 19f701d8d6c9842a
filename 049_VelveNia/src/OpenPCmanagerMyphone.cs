/*
 * Declares a parameterless void delegate; any method with a matching signature can be assigned to
 * it.
 */
namespace VelveNia
{
    public delegate void OpenPCmanagerMyphone();  //连接引导页的两个按键使用的委托函数
}
