namespace PenKit.Utils
{
    /// <summary>
    /// What a file is saved for. Without an attribute, pictures go to Pictures\GALVORIOPenPictures
    /// and PDF files to Documents\GALVORIOPenDocuments, named by the time to the second.
    /// </summary>
    public enum FileOperateType
    {
        Snippet,
        Annotate,
        [Picture("{0:yyyyMMddHHmmss}", true)]
        Temporary
    }
}
