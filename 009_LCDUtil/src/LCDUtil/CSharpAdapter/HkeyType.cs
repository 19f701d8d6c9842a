/*
 * Registry root-key choices numbered 0 to 4; BUTT is -1.
 */
namespace LCDUtil.CSharpAdapter
{
    public enum HkeyType
    {
        CLASSES_ROOT = 0,
        CURRENT_USER,
        LOCAL_MACHINE,
        USERS,
        CORRENT_CONFIG,

        BUTT = -1,
    }
}
