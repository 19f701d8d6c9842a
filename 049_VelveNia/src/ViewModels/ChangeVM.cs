/*
 * A parameterless void delegate; several handlers can be combined into one instance.
 */
namespace VelveNia.ViewModels
{
    public delegate void ChangeVM();    //设置引导页中变到二级页面的函数

}
