namespace DalleDex
{
    /// <summary>
    /// The values are stored as DATA_TYPE and sent by the file service: 0 file, 1 text, 2 image, 3 html.
    /// </summary>
    public enum FileTypeEnum
    {
        DOC,
        TEXT,
        IMAGE,
        HTML,
        OTHER
    }
}
