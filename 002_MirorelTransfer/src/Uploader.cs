/*
 * Abstract base joining Transporter's step loop with IUploader, adding only a property key
 * constant.
 */
using Mirorel.Enterprise;
using Mirorel.Portals.Data;
using Mirorel.Net;

namespace Mirorel.Transfer
{
    public abstract class Uploader : Transporter, IUploader
    {
        public const string PROPERTY_KEY_QUEUE_ITEM = "queue_item";

        protected Uploader() { }
    }
}
