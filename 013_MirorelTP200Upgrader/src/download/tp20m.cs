/*
 * Plain property bag for one upgrade package record; up_time is nullable, so a record may carry no
 * time.
 */
using System;

namespace Mirorel.TP200.Upgrader.download
{
    /// <summary>
    /// PCGetMaster返回的升级包信息
    /// </summary>
    public class tp20m
    {
        public string name { get; set; }
        public string fwid { get; set; }
        public string folder { get; set; }
        public string url { get; set; }
        public string fwver { get; set; }
        public DateTime? up_time { get; set; }
    }
}
