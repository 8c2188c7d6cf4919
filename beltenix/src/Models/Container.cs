/*
 * Generic wrappers for JSON responses whose payload sits under "d", or for lists under "d" and
 * then "results".
 */
using Newtonsoft.Json;

namespace beltenix.Models
{
    public class BpmDataContainer<T>
    {
        [JsonProperty("d")]
        public Data<T> Data { get; set; }
    }

    public class BpmContainer<T>
    {
        [JsonProperty("d")]
        public T Data { get; set; }
    }

    public class Data<T>
    {
        [JsonProperty("results")]
        public T Result { get; set; }
    }
}
