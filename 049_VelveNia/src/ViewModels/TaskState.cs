/*
 * Twelve steps numbered 0 to 11. Connect, disconnect, enable and disable each have a start value,
 * then a success outcome and a failure outcome.
 */
namespace VelveNia.ViewModels
{
    enum TaskState
    {
        START_CONNECT = 0,
        END_CONNECT_SUCCESS,
        END_CONNECT_FAILED,
        START_DISCONNECT,
        END_DISCONNECT_SUCCESS,
        END_DISCONNECT_FAILED,
        START_ENABLE_FEATURE,
        END_ENABLE_FEATURE_SUCCESS,
        END_ENABLE_FEATURE_FAILED,
        START_DISABLE_FEATURE,
        END_DISABLE_FEATURE_SUCCESS,
        END_DISABLE_FEATURE_FAILED
    }
}
