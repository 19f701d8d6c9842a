namespace VelveNia.Core
{
    /// <summary>
    /// Selects which companion client a LaunchCmd starts; values are implicit, so reordering
    /// renumbers them.
    /// </summary>
    public enum ClientCmdType
    {
        PC_MANAGER,
        MSG_CENTER,
        MBA_SERVICE
    }
}
