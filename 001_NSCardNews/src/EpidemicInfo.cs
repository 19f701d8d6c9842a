/*
 * Plain property bags for video identifiers, a video post request, and a response holding a list
 * of play URLs. They hold no logic, so any checks on their values happen in callers.
 */
using System.Collections.Generic;

namespace NS_CardNews
{
    public class VideoData
    {
        public string spVolumeId { get; set; }
        public string mvId { get; set; }
        public string volumeId { get; set; }
        public string spId { get; set; } 
    }

    public class VideoPostData
    {
        public VideoPostData()
        {
        }

        /// <summary>
        /// Sets every property; the parameterless constructor leaves strings null and integers
        /// zero.
        /// </summary>
        public VideoPostData(string spVolumeId, int spId, int protocolType, string formatPriority, string playParam, string videoUrl)
        {
            this.spVolumeId     = spVolumeId;
            this.spId             = spId;
            this.protocolType     = protocolType;
            this.formatPriority = formatPriority;
            this.playParam        = playParam;
            this.videoUrl          = videoUrl;
        }

        public string spVolumeId { get; set;}
        public int spId { get; set; }
        public int protocolType { get; set; }
        public string formatPriority { get; set; }
        public string playParam { get; set; }
        public string videoUrl { get; set; }
    }

    public class HwResponse
    {
        public List<string> playURLs { get; set; }
    }
}
