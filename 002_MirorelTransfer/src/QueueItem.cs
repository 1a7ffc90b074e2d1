using System;
using System.Linq;
using System.IO;
using Mirorel.Enterprise;

namespace Mirorel.Transfer
{
    /// <summary>
    /// Define a Info object for uploading, downloading, and more other operations.
    /// </summary>
    public class QueueItem
    {
        /// <summary>
        /// uploaded file which will be recorded as doc file in database.
        /// </summary>
        public string ID;
        /// <summary>
        /// uploaded file hash
        /// </summary>
        public string Hash;
        /// <summary>
        /// uploaded file size
        /// </summary>
        public long FileSize;
        /// <summary>
        /// uploaded file record-insert-time
        /// </summary>
        public DateTime? CreateTime;
        /// <summary>
        /// local file path.
        /// 
        /// if not IsDownload,it means the local path oriented outside application which user submit from page.
        /// 
        /// if  IsDownload, it means oriented uploadRoot/DOWNFILE/GUID/Local path for temporary save.
        /// </summary>
        public string LocalPath;
        /// <summary>
        /// record uploaded file path.
        /// </summary>
        public string RemotePath;
        /// <summary>
        /// IsDownloads
        /// </summary>
        public bool IsDownLoad;
        /// <summary>
        /// State
        /// </summary>
        public string State;
        /// <summary>
        /// Progress
        /// </summary>
        public float Progress;
        /// <summary>
        /// Client Status
        /// </summary>
        public object UserState;
        /// <summary>
        /// Client Error
        /// </summary>
        public Exception Error;
        /// <summary>
        /// Upload stream
        /// </summary>
        public Stream FileStream;

        /// <summary>
        /// Fields are joined with commas and no escaping, so a path that contains a comma will not
        /// read back correctly.
        /// </summary>
        public override string ToString()
        {
            return
                 string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8}",
                            ID,
                            Hash,
                            FileSize,
                            CreateTime == null ? "" : CreateTime.Value.ToString(HelperRoutines.DateTimeFormatString),
                            LocalPath,
                            RemotePath,
                            IsDownLoad,
                            State,
                            Progress
                    );
        }

        public static QueueItem FromString(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            string[] parts = data.Split(',');
            // Lines with fewer than 9 fields are ignored. A malformed number, date or bool throws.
            if (parts == null || parts.Length < 9)
            {
                return null;
            }

            QueueItem item = new QueueItem();
            item.ID = parts[0];
            item.Hash = parts[1];
            item.FileSize = long.Parse(parts[2]);
            if (!string.IsNullOrEmpty(parts[3]))
            {
                item.CreateTime = DateTime.Parse(parts[3]);
            }
            item.LocalPath = parts[4];
            item.RemotePath = parts[5];
            item.IsDownLoad = bool.Parse(parts[6]);
            item.State = parts[7];
            item.Progress = float.Parse(parts[8]);

            return item;
        }

        public bool CheckCompleted()
        {
            // An item counts as done when it has finished, failed, or is still T but has reached
            // 100 percent.
            return (State == "T" && Progress >= 100.00f) || State == "C" || State == "E";
        }
    }
}
