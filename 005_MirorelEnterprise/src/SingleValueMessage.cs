/*
 * Wraps a value with a message and writes both as one JSON object, using the type name to decide
 * whether the value is quoted.
 */
namespace Mirorel.Enterprise
{
	public class SingleValueMessage<T>
	{
		public T Data { get; set; }
		public string Message { get; set; }


		public override string ToString()
		{
            string dataTypeString = typeof(T).ToString().ToLower();
            string v;
            // Matching is by substring of the lowercased type name, so System.DateTime gives
            // "system.datetime" and is quoted.
            if (dataTypeString.IndexOf("string") > -1 || dataTypeString.IndexOf("datetime") > -1 || dataTypeString.IndexOf("char") > -1)
            {
                v = Newtonsoft.Json.JsonConvert.ToString(this.Data.ToString());
            }
            else
            {
                v = this.Data.ToString();
                if(dataTypeString.IndexOf("bool") > -1 )
                {
                    // Boolean ToString gives "True"; lowering it yields the JSON literal true.
                    v = v.ToLower();
                }
            }

            return "{\"d\":" + v + ",\"m\":" + Newtonsoft.Json.JsonConvert.ToString(this.Message ?? "") + "}";
		}
	}
}
