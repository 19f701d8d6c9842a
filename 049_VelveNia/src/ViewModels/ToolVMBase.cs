/*
 * Contract for a tool: set it up, tear it down and handle its click.
 */
namespace VelveNia.ViewModels
{
    abstract class ToolVMBase
    {
        public abstract bool Init();

        public abstract bool Uninit();

        public abstract void OnToolClick();
    }
}
