/*
 * A client command kind paired with its free-form string parameter.
 */
namespace VelveNia.Core
{
    public struct LaunchCmd
    {
        public ClientCmdType type;
        public string param;
    }
}
