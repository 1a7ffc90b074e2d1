/*
 * Maps one customer feedback record in MongoDB: device and app details, contact text, image and
 * log lists, client address and a handling state. BsonIgnoreExtraElements lets stored documents
 * carry fields not declared here without failing deserialization. CustomerFeedbackMaintainer.Oper
 * later sets state, operMan and operTime in place when the feedback is handled and leaves the
 * other fields as inserted.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql.LinkUpCustomer
{
    [BsonIgnoreExtraElements]
    public class CustomerFeedback : Mirorel.NoSql.IMongoModel
    {
        public ObjectId Id { get; set; }
        public int type { get; set; }
        public int backType { get; set; }
        public string sno { get; set; }
        public string path { get; set; }
        public string model { get; set; }
        public string contact { get; set; }
        public string content { get; set; }
        public string[] imgs { get; set; }
        public string[] logs { get; set; }
        public string clientposi { get; set; }
        public string appId { get; set; }
        public string appVer { get; set; }
        public string uiId { get; set; }
        public string uiVer { get; set; }
        public string osId { get; set; }
        public string osVer { get; set; }
        public string boxVer { get; set; }
        public string region { get; set; }
        public string clientip { get; set; }
        /// <summary>
        /// 状态：0--提交 1--确认 2--忽略
        /// </summary>
        public int state { get; set; }
        public DateTime time { get; set; }
        public string operMan { get; set; }
        /// <summary>
        /// Stays null until Oper stamps it.
        /// </summary>
        public DateTime? operTime { get; set; }
    }
}
