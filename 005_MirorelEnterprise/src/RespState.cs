/*
 * Response holding a code, a message and data, serialized through
 * HelperRoutines.SerializeToJSONEx. BuildErrorRespState fills only code and msg and leaves data at
 * default(TData).
 */
namespace Mirorel.Enterprise
{
    public class RespState<TData>
    {
        public int code { get; set; }
        public string msg { get; set; }
        public TData data { get; set; }

        public override string ToString()
        {
            return HelperRoutines.SerializeToJSONEx(this, true, true);
        }

        public static RespState<TData> BuildErrorRespState(int code,string msg = "")
        {
            return new RespState<TData>() { code = code, data = default(TData), msg = msg };
        }
    }
}
