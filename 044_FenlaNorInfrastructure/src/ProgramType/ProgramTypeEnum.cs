namespace FenlaNor.ProgramType
{
    /// <summary>
    /// NORMAL is 0, the default of an unset value. ControlPanel items start through RunPath like
    /// System ones, so ControlPanel shares System's value.
    /// </summary>
    public enum ProgramTypeEnum
    {
        NORMAL,
        UWP,
        PORTABLE,
        System,
        ControlPanel = System
    }
}
