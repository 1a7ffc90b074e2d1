/*
 * Nine public fields; of the non-string ones only CreateTime can be null, and
 * DocLibTempMaintainer.Update refuses records that lack it.
 */
using System;

namespace Mirorel.Portals.Data.NoSql.BaseDocRepo
{
    public class DocLibTemp
    {
        public string ID;
        public string Hash;
        public long FileSize;
        public DateTime? CreateTime;
        public string LocalPath;
        public string RemotePath;
        public bool IsDownLoad;
        public string State;
        public float Progress;
    }
}
