/*
 * Fetches the list of published firmware packages from the remote "PCGetMaster" service and turns
 * each returned item into an upgrade entry.
 */
using System;
using System.Collections.Generic;

using System.Collections.Specialized;

using Mirorel.RPC;
using Mirorel.Enterprise;
using Mirorel.TP200.Upgrader.download;
using System.IO;

namespace Mirorel.TP200.Upgrader
{
    class MasterRemoteDataSourceProvider : DataSourceProvider
    {
        public string Token { get; set; }

        public string Language { get; set; }

        public override UpgradeData[] GetDataSource()
        {
            // Token and Language must both be set before the call; if either is missing or empty,
            // ArgumentException is thrown.
            if (string.IsNullOrEmpty(this.Token) || string.IsNullOrEmpty(this.Language))
                throw new ArgumentException();

            NameValueCollection cols = new NameValueCollection() { 
                { "token", this.Token },
                { "lang", this.Language }
            };
            // The service reply is deserialized from JSON into the item array.
            var masterItems = RemoteServiceHelper.CallRemoteService<tp20m[]>(
                cols, 
                "PCGetMaster", 
                (obj) => HelperRoutines.DeserializeFromJSONEx<tp20m[]>(obj.ToString()));

            if (masterItems != null && masterItems.Length > 0)
            {
                List<UpgradeData> upgradeLists = new List<UpgradeData>();

                foreach (var item in masterItems)
                {
                    // The remote item carries only the published version, so CurrentVersion is
                    // "-"; a missing up_time becomes DateTime.MinValue.
                    upgradeLists.Add(new UpgradeData()
                        {
                            DisplayName = item.name,
                            Code = item.fwid,
                            Folder = item.folder,
                            Name = Path.GetFileName(item.url),
                            CurrentVersion = "-",
                            NewVersion = item.fwver,
                            Status = "",
                            Progress = 0,
                            Enabled = true,
                            Selected = false,
                            Original = item,
                            PublishTime = item.up_time == null ? DateTime.MinValue : item.up_time.Value
                        });
                    // A url without "http" is treated as relative and gets the download host
                    // prefixed. The item is also stored as Original, so later readers of Original
                    // see the prefixed url. Name was already taken from the url before the prefix.
                    if (item.url.IndexOf("http") < 0)
                    {
                        item.url = "http://download.example/" + item.url;
                    }
                }


                return upgradeLists.ToArray();
            }

            // Returns null, not an empty array, when the service gives no items.
            return null;
        }

    }
}
