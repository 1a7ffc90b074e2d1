/*
 * Uploads a queue item to OSS across repeated DoTransportStep calls. The first call parses
 * RemotePath, builds a client, starts OssObjectManager.Add and returns 0. Later calls return the
 * latest percentage the manager published through its event, or rethrow the error it reported. A
 * null oom means no upload is in progress, and oom is cleared on error or at 100 so that a further
 * call starts a new upload.
 */
using System;
using Mirorel.Transfer.AliOss;

namespace Mirorel.Transfer
{
    public class OssUploader : Uploader
    {
        private OssObjectManager oom = null;

        /// <summary>
        /// Written by the progress event handler and read by the next step; a null value means no
        /// progress has been reported yet.
        /// </summary>
        private OssProgressChangedEventArgs ossProgress;

        protected override int DoTransportStep(object userState)
        {
            if (oom == null)
            {
                QueueItem qitem = Properties[PROPERTY_KEY_QUEUE_ITEM] as QueueItem;
                OssUri uri = OssUri.FromString(qitem.RemotePath);
                if (uri == null)
                {
                    throw new Exception("oss uri format error.");
                }
                var oc = OssClientBuilder.Build(uri.Endpoint, uri.AccessKeyId, uri.AccessKeySecret);
                // Clears the progress left from an earlier upload so that a stale 100 cannot end
                // the new one.
                ossProgress = null;
                oom = new OssObjectManager(oc, qitem.LocalPath, uri.BucketName, uri.OssKey, null, qitem.FileStream);
                // Removing the handler before adding it keeps a single subscription.
                oom.OssProgressChanged -= oom_OssProgressChanged;
                oom.OssProgressChanged += oom_OssProgressChanged;
                if (!oom.Add())
                {
                    // Clearing oom makes the next call attempt a fresh upload.
                    oom = null;
                    throw new Exception("oss upload failed.");
                }
                return 0;
            }
            else
            {
                if (ossProgress == null)
                {
                    return 0;
                }
                if (ossProgress.Error != null)
                {
                    oom = null;
                    throw ossProgress.Error;
                }
                if (ossProgress.Progress >= 100d)
                {
                    oom = null;
                }
                // The cast truncates, so 99.7 reports 99, and only a real 100 ends the upload.
                return (int)ossProgress.Progress;
            }
        }

        private void oom_OssProgressChanged(OssObjectManager sender, OssProgressChangedEventArgs args)
        {
            ossProgress = args;
        }
    }
}
