namespace DalleDex.Common
{
    /// <summary>
    /// Declared in this namespace so that ContentSaveHelper finds it before System.Data.SQLite's own SQLiteExecuteType.
    /// </summary>
    enum SQLiteExecuteType
    {
        ExecuteTypeNonQuery,
        ExecuteTypeReader,
        ExecuteTypeScalar
    }
}
