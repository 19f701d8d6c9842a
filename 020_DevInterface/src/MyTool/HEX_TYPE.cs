namespace MyTool
{
    /// <summary>Byte order of a hex string such as "0x34,0x12".</summary>
    public enum HEX_TYPE
    {
        LITTLE_ENDIAN,
        BIG_ENDIAN
    }
}
