/*
 * A parameterless void delegate; invoking a null instance throws NullReferenceException.
 */
namespace VelveNia
{
    public delegate void StartPlanetsConnect();  //开始卫星连接引导页使用的委托函数
}
