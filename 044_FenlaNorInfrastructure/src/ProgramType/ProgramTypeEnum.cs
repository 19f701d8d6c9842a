namespace FenlaNor.ProgramType
{
    /// <summary>
    /// NORMAL is 0, the default of an unset value. ControlPanel items start through RunPath like
    /// System ones, so ControlPanel shares System's value. The program preview takes RunPath for
    /// PORTABLE where the list and RelayCommand take it for System; nothing produces a separate
    /// PORTABLE, so it shares that value too.
    /// </summary>
    public enum ProgramTypeEnum
    {
        NORMAL,
        UWP,
        System,
        PORTABLE = System,
        ControlPanel = System
    }
}
