using System.Runtime.Serialization;

namespace BingMapData
{
    /// <summary>
    /// The top of a Bing Maps REST reply: the status and the resource sets with the locations.
    /// </summary>
    [DataContract]
    public class Response
    {
        [DataMember(Name = "statusCode")]
        public int StatusCode { get; set; }
        [DataMember(Name = "statusDescription")]
        public string StatusDescription { get; set; }
        [DataMember(Name = "errorDetails")]
        public string[] ErrorDetails { get; set; }
        [DataMember(Name = "resourceSets")]
        public ResourceSet[] ResourceSets { get; set; }
    }
}
