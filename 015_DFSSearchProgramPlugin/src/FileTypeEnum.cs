namespace DFSSearchProgramPlugin
{
    /// <summary>
    /// Kind of document a recent-file shortcut points to.
    /// </summary>
    public enum FileTypeEnum
    {
        WORD_TYPE,
        EXCEL_TYPE,
        PPT_TYPE,
        OTHER_TYPE
    }
}
