/*
 * Wraps a reference-type payload with a text message and writes both as one JSON object.
 */
namespace Mirorel.Enterprise
{
    public class SingleObjectMessage<T> where T:class
    {
        public T Data { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            // A null Message is written as an empty quoted string.
            return "{\"d\":" + HelperRoutines.SerializeToJSONEx(this.Data, true, false) + ",\"m\":" + Newtonsoft.Json.JsonConvert.ToString(this.Message ?? "") + "}";
        }
    }
}
