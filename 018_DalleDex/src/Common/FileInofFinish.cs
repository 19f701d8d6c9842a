namespace DalleDex.Common
{
    /// <summary>
    /// The first field of a progress message from the file service.
    /// </summary>
    enum FileInofFinish
    {
        IS_NOT_FINISH,
        IS_FINISHED
    }
}
