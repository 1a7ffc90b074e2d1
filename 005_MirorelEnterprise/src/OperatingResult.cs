/*
 * Response envelope holding a status flag, a data-type tag and a Result that carries an error code
 * and a payload. ToString builds the JSON by hand and relies on the nested objects' ToString for
 * the inner text. Each static factory returns a json-tagged envelope around one payload shape: a
 * SingleValueMessage, a JSONCollectionWrapper page, the bare object, or a SingleObjectMessage.
 * Status and error code are stored as passed; neither is derived from the other.
 */
namespace Mirorel.Enterprise
{
    public class OperatingResult<T>
    {
        public const string DataTypeJSON = "json";
        public const string DataTypeXml = "xml";
        public const string DataTypePlain = "plain";

        public bool Status { get; set; }
        public string DataType { get; set; }
        public Result<T> Result { get; set; }

        public override string ToString()
        {
            // ToLower prints the status as JSON true or false. DataType goes between quotes
            // unchanged, and Result's text is embedded raw, so Result must render valid JSON
            // itself. Example: Status true, DataType "json" and a null Result give
            // {"status":true,"datatype":"json","result":null}.
            return "{\"status\":" + this.Status.ToString().ToLower() + ",\"datatype\":\"" + this.DataType + "\",\"result\":" + (this.Result == null ? "null" : this.Result.ToString()) + "}";
        }

        /// <summary>
        /// The value and msg are wrapped in a SingleValueMessage. errcode defaults to 0, and msg
        /// defaults to an empty string.
        /// </summary>
        public static OperatingResult<SingleValueMessage<SingleValueType>> CreateSingleValueOperatingResult<SingleValueType>(bool status,SingleValueType value,uint errcode = 0,string msg="")
        {
            return new OperatingResult<SingleValueMessage<SingleValueType>>()
            {
                DataType = OperatingResult<SingleValueMessage<SingleValueType>>.DataTypeJSON,
                Status = status,
                Result = new Result<SingleValueMessage<SingleValueType>>()
                {
                    ErrorCode = errcode,
                    Message = new SingleValueMessage<SingleValueType>()
                    {
                        Data = value,
                        Message = msg
                    }
                } //Result
            };
        }

        /// <summary>
        /// total is stored as given. Unlike JSONCollectionWrapper.Wrap, a -1 here is not replaced
        /// by the list count.
        /// </summary>
        public static OperatingResult<JSONCollectionWrapper<ItemType>> CreateCollectionOperatingResult<ItemType>(bool status, System.Collections.Generic.List<ItemType> value,int total,uint errcode = 0) where ItemType : class
        {
            return new OperatingResult<JSONCollectionWrapper<ItemType>>()
            {
                DataType = OperatingResult<JSONCollectionWrapper<ItemType>>.DataTypeJSON,
                Status = status,
                Result = new Result<JSONCollectionWrapper<ItemType>>()
                {
                    ErrorCode = errcode,
                    Message = new JSONCollectionWrapper<ItemType>() { rows = value,total = total}
                } //Result
            };
        }

        /// <summary>
        /// The object itself becomes Result.Message, so its own ToString decides what appears under
        /// "message".
        /// </summary>
        public static OperatingResult<ObjectType> CreateObjectOperatingResult<ObjectType>(bool status, ObjectType value,uint errcode = 0) where ObjectType : class
        {
            return new OperatingResult<ObjectType>()
            {
                DataType = OperatingResult<ObjectType>.DataTypeJSON,
                Status = status,
                Result = new Result<ObjectType>()
                {
                    ErrorCode = errcode,
                    Message = value
                }
            };
        }

        /// <summary>
        /// Same as the single-value factory, but the payload is limited to reference types and
        /// wrapped in a SingleObjectMessage.
        /// </summary>
        public static OperatingResult<SingleObjectMessage<SingleObjectType>> CreateSingleObjectValueOperatingResult<SingleObjectType>(bool status, SingleObjectType value, uint errcode = 0, string msg = "") where SingleObjectType:class
        {
            return new OperatingResult<SingleObjectMessage<SingleObjectType>>()
            {
                DataType = OperatingResult<SingleObjectMessage<SingleObjectType>>.DataTypeJSON,
                Status = status,
                Result = new Result<SingleObjectMessage<SingleObjectType>>()
                {
                    ErrorCode = errcode,
                    Message = new SingleObjectMessage<SingleObjectType>()
                    {
                        Data = value,
                        Message = msg
                    }
                } //Result
            };
        }

    }
}
