/*
 * Kinds of client command; JUMP_PAGE through wnd all equal PC_MANAGER (0), and
 * FEATURE_LAUNCH_SHOW_CARD is fixed at 3.
 */
namespace VelveNia.Core
{
    public enum ClientCmdType
    {
        PC_MANAGER,
        MSG_CENTER,
        MBA_SERVICE,
        JUMP_PAGE = PC_MANAGER,
        LOCAL_COMMAND = PC_MANAGER,
        LaunchProc = PC_MANAGER,
        OPEN_URL = PC_MANAGER,
        wnd = PC_MANAGER,
        FEATURE_LAUNCH_SHOW_CARD = 3
    }
}
