using System.Runtime.Serialization;

namespace BingMapData
{
    /// <summary>
    /// The top of a Bing Maps REST reply: the resource sets with the locations.
    /// </summary>
    [DataContract]
    public class Response
    {
        [DataMember(Name = "resourceSets")]
        public ResourceSet[] ResourceSets { get; set; }
    }
}
