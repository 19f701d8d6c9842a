using System.Runtime.Serialization;

namespace DFSSearchWebPlugin
{
    /// <summary>
    /// The channel URL PostWebUrl resolved a query to, and that channel's id.
    /// </summary>
    public class DispetchResult
    {
        public string Url { get; set; }

        public string Id { get; set; }
    }

    /// <summary>
    /// Request body of the dispatch service; property names are the JSON keys.
    /// </summary>
    [DataContract]
    public class Dispatchinfo
    {
        [DataMember]
        public string query { get; set; }

        [DataMember]
        public string sregion { get; set; }

        [DataMember]
        public string locale { get; set; }

        [DataMember]
        public string from { get; set; }

        [DataMember]
        public string xid { get; set; }
    }

    /// <summary>
    /// Reply of the dispatch service: {"channel":{"channel_select":..,"channel_list":[..]}}.
    /// </summary>
    [DataContract]
    public class DispatchData
    {
        [DataMember]
        public DispatchChannel channel { get; set; }
    }

    [DataContract]
    public class DispatchChannel
    {
        [DataMember]
        public string channel_select { get; set; }

        [DataMember]
        public ChannelListData[] channel_list { get; set; }
    }

    [DataContract]
    public class ChannelListData
    {
        [DataMember]
        public string channel_name { get; set; }

        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string url { get; set; }
    }
}
