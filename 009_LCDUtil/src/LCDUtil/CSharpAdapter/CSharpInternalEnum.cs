/*
 * Status enums for the adapter: a two-state switch, and ResultT codes that run in order from 0 to
 * 17, which the native calls in UserHelperApi return.
 */
namespace LCDUtil.CSharpAdapter
{
    public enum SwitchT
    {
        SWITCH_DISABLE = 0,
        SWITCH_ENABLE,

        /// <summary>
        /// OPEN and CLOSE are aliases with the same values as ENABLE (1) and DISABLE (0), not new
        /// states.
        /// </summary>
        OPEN = SWITCH_ENABLE,
        CLOSE = SWITCH_DISABLE,
    };

    public enum ResultT
    {
        RET_SUCCESS = 0,
        RET_FALSE,
        RET_NOT_INIT,
        RET_EXCEED,
        RET_REG_KEY_NOT_EXISTS,
        RET_WHITE_POINT_DATA_INIT_FAILED,
        RET_WHITE_POINT_DATA_CHECK_INVALID,
        RET_CREATE_OBJECT_FAILED,
        RET_CREATE_OBJECT_FUNC_NOT_REGISTERED,
        RET_CREATE_OBJECT_FUNC_HAS_REGISTERED,
        RET_OBJECT_HAS_BEEN_CREATED,
        RET_OBJECT_NOT_CREATED,
        RET_INVLIDE_PARAMS,
        RET_FEATURE_NOT_SUPPORT,
        RET_TIMEOUT,
        RET_ICC_FILE_NOT_FOUND,
        RET_ICC_FALSIFIED,
        RET_SET_DISPLAY_FAILED,

        /// <summary>
        /// RET_SUCC, RET_OK and SUCCEED all equal 0 and RET_ERR equals 1, so a comparison against
        /// any alias gives the same result, but ToString on 0 may return any of its names.
        /// </summary>
        RET_SUCC = RET_SUCCESS,
        RET_OK = RET_SUCCESS,
        SUCCEED = RET_SUCCESS,
        RET_ERR = RET_FALSE,
    };
}
