/*
 * Data-contract types for a JSON response: a resource set carries an estimated total and an array
 * of Location resources, and a point carries its coordinate array.
 */
using System.Runtime.Serialization;

namespace BingMapData
{
    [DataContract]
    public class Point
    {
        [DataMember(Name = "coordinates")]
        public double[] Coordinates { get; set; }
    }
    [DataContract]
    public class ResourceSet
    {
        [DataMember(Name = "estimatedTotal")]
        public long EstimatedTotal { get; set; }
        [DataMember(Name = "resources")]
        public Location[] Resources { get; set; }
    }
}
