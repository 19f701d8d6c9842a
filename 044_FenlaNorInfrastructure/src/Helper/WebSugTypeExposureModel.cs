/*
 * Data-contract record with four string members that serialize as JSON keys named exactly as the
 * properties, for example page_name. The empty constructor leaves every member null.
 */
using System.Runtime.Serialization;

namespace FenlaNor.Infrastructure.Helper
{
    [DataContract]
    public class WebSugTypeExposureModel
    {
        [DataMember]
        public string page_name { get; set; }

        [DataMember]
        public string tab_name { get; set; }

        [DataMember]
        public string UI_language { get; set; }

        [DataMember]
        public string UI_region { get; set; }
        public WebSugTypeExposureModel()
        {

        }
    }
}
