namespace HwMdcClientW
{
    /// <summary>
    /// Connection status of an accessory card, in the order of the card status words (0 to 4).
    /// </summary>
    public enum MdcAccessoryStatusW
    {
        STATUS_ONLINE = 0,
        STATUS_ONLINE_CONNECTED = 1,
        STATUS_OFFLINE = 2,
        STATUS_OFFLINE_CONNECTED = 3,
        STATUS_OFFLINE_DISCONNECTED = 4
    }

    /// <summary>
    /// Operation asked of an accessory card.
    /// </summary>
    public enum CardActCodeW
    {
        CARD_ACTCODE_CLICK = 0,
        HwCardOp_Launch_SubApp = 1
    }

    /// <summary>
    /// Switch value of a card feature; no member name is used anywhere.
    /// </summary>
    public enum MdcAccessorySwitchW
    {
    }

    public enum MdcAccessoryCardStyleW
    {
    }

    public enum MdcAccessoryCardLayoutStyleW
    {
    }

    /// <summary>
    /// Soft-bus connection type of a connect address; no member name is used anywhere.
    /// </summary>
    public enum SoftBusConnTypeW
    {
    }
}
