/*
 * Builds the list of locally installed upgrade packages for one language by scanning the folder
 * tree under BasePath, and removes older installed versions. GetDataSource turns the culture into
 * an upper-case language code. It then emits one entry per matching vehicle database file found at
 * any depth under the Vehicles folder, and adds a single display entry for the highest-numbered
 * version file under the Language folder. Entry fields come from the path itself. Both
 * RemoveLowerVersions overloads share the same culture conversion and version ordering, and keep
 * only the highest-numbered version folder under each language config file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using System.IO;


namespace Mirorel.TP200.Upgrader
{
    class LocalDataSourceProvider : DataSourceProvider
    {
        /// <summary>
        /// Root folder holding the Vehicles and Language subfolders; set once by the constructor.
        /// </summary>
        public string BasePath { get; private set; }

        public LocalDataSourceProvider(string path)
        {
            this.BasePath = path;
        }


        public override UpgradeData[] GetDataSource()
        {
            // Uses the calling thread's current culture, so the result depends on which thread
            // this runs on.
            return GetDataSource(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
        }

        public UpgradeData[] GetDataSource(string culture)
        {
            // For example "en-US" becomes "US", so the searches below look for "US_DATA.mdb" and
            // "US_V*.VER".
            string language = ConvertCulture(culture);


            var vehPath = Path.Combine(this.BasePath, "Vehicles");

            string[] paths = null;

            List<UpgradeData> upgradeLists = new List<UpgradeData>();

            if (Directory.Exists(vehPath))
            {
                // The search is recursive, so each matching database at any depth becomes an
                // entry, including several version folders of the same vehicle.
                paths = Directory.GetFiles(vehPath, language + "_DATA.mdb", SearchOption.AllDirectories);

                if (paths != null && paths.Length > 0)
                {
                    for (int i = 0; i < paths.Length; i++)
                    {
                        UpgradeData data = ParseModel(paths[i]);

                        // ParseModel returns null for paths too short to carry folder, code and
                        // version, and those are skipped.
                        if (data != null)
                            upgradeLists.Add(data);
                    }
                }
            }

            var languagePath = Path.Combine(this.BasePath, "Language");

            if (Directory.Exists(languagePath))
            {
                paths = Directory.GetFiles(languagePath, language + "_V*.VER", SearchOption.AllDirectories);
                if (paths != null && paths.Length > 0)
                {
                    // Names are compared by their version number, so "US_V10.VER" sorts above
                    // "US_V9.VER". Only the top entry's version is reported.
                    paths = paths.OrderByDescending((item) => VersionOf(Path.GetFileName(item))).ToArray();
                    // Only the file name is passed, so the display entry takes nothing from the
                    // folder the version file sits in.
                    var data = ParseDisplayModel(Path.GetFileName(paths[0]));

                    if (data != null)
                        upgradeLists.Add(data);

                }
            }


            // Returns an empty array, not null, when neither folder exists or nothing matches.
            return upgradeLists.ToArray();
        }

        /// <summary>
        /// Reads the entry from the last four path parts: for
        /// BasePath\Vehicles\EOBD\OBD\V10.20\US_DATA.mdb it yields Folder "EOBD", Code "OBD" and
        /// CurrentVersion "10.20" once the leading V is cut.
        /// </summary>
        private UpgradeData ParseModel(string path)
        {
            string[] fileinfos = path.Split(new char[] { Path.DirectorySeparatorChar });

            // At least four parts are needed so that the fourth-from-last index exists.
            if (fileinfos.Length < 4) return null;

            UpgradeData data = new UpgradeData()
            {
                Code = fileinfos[fileinfos.Length - 1 - 1 - 1],
                Enabled = true,
                Selected = false,
                Progress = 0,
                Status = "",
                NewVersion = "",
                CurrentVersion = fileinfos[fileinfos.Length - 1 - 1],
                Name = "",
                Folder = fileinfos[fileinfos.Length - 1 - 1 - 1 - 1]
            };

            if (!string.IsNullOrEmpty(data.CurrentVersion) &&
                (data.CurrentVersion.StartsWith("V") || data.CurrentVersion.StartsWith("v")))
            {
                // Only a single leading V or v is removed; a folder name without one is kept as it
                // is.
                data.CurrentVersion = data.CurrentVersion.Substring(1);
            }

            return data;
        }

        /// <summary>
        /// Splits the version file name on underscores: "US_V1.05.VER" gives arr[1] "V1.05.VER",
        /// which becomes "1.05" once the extension and the V are stripped. Code comes from the
        /// current model's display package code, not from the file.
        /// </summary>
        private UpgradeData ParseDisplayModel(string fileName)
        {
            string[] arr = fileName.Split(new char[]{'_'});

            UpgradeData data = new UpgradeData()
            {                
                Code = Context.Default.CurrentModel.DisplayPackageCode,
                Enabled = true,
                Selected = false,
                Progress = 0,
                Status = "",
                NewVersion = "",
                CurrentVersion = arr[1].Replace(".VER", ""),
                Name = "",
                Folder = ""
            };

            if (!string.IsNullOrEmpty(data.CurrentVersion) &&
                (data.CurrentVersion.StartsWith("V") || data.CurrentVersion.StartsWith("v")))
            {
                data.CurrentVersion = data.CurrentVersion.Substring(1);
            }

            return data;

        }



        /// <summary>
        /// Takes the region part of a culture name: "en-US" gives "US" and a bare "en" gives "EN",
        /// while names with three or more parts, such as "zh-Hans-CN", are upper-cased whole.
        /// </summary>
        private static string ConvertCulture(string culture)
        {
            string[] arr = culture.Split(new char[] { '-' });
            if (arr.Length == 1)
            {
                return arr[0].ToUpper();
            }
            else if (arr.Length == 2)
            {
                return arr[1].ToUpper();
            }
            return culture.ToUpper();
        }

        /// <summary>
        /// The version number in a folder or file name, read as UpgradeData.IsVersionGT reads
        /// versions: "V10" gives 10 and "US_V1.05.VER" gives 1.05. A name without one gives 0.
        /// </summary>
        private static float VersionOf(string name)
        {
            float ver;
            // Takes the first run of digits, with an optional fraction, and parses it with the
            // invariant culture so the decimal point reads the same on every machine; a failed
            // parse leaves 0.
            float.TryParse(Regex.Match(name, @"\d+(\.\d+)?").Value, NumberStyles.Float, CultureInfo.InvariantCulture, out ver);
            return ver;
        }



        /// <summary>
        /// Deletes the older version folders below each language config file found at any depth
        /// under Vehicles, keeping only the folder with the highest version number.
        /// </summary>
        public void RemoveLowerVersions(string culture)
        {
            string language = ConvertCulture(culture);

            string vehPath = Path.Combine(this.BasePath, "Vehicles");

            if (!Directory.Exists(vehPath)) return;

            // The config file name is lower-case ("us.cfg"), while the database name stays
            // upper-case.
            string[] cfgPaths = Directory.GetFiles(vehPath, language.ToLower() + ".cfg", SearchOption.AllDirectories);

            if (cfgPaths == null || cfgPaths.Length == 0) return;

            for (int i = 0; i < cfgPaths.Length; i++)
            {
                List<string> allPaths = new List<string>();

                // The search starts at the folder holding the config file, so each config file
                // scopes one set of version folders.
                string[] allDbs = Directory.GetFiles(Path.GetDirectoryName(cfgPaths[i]), language + "_DATA.mdb", SearchOption.AllDirectories);

                // With zero or one database there is nothing to remove, so allPaths stays empty
                // and the delete loop does not run.
                if (allDbs != null && allDbs.Length > 1)
                {
                    for (int j = 0; j < allDbs.Length; j++)
                    {
                        string[] arr = allDbs[j].Split(new char[] { Path.DirectorySeparatorChar });

                        // Dropping the last part leaves the folder that holds the database, for
                        // example the ...\V9 folder.
                        string tmp = string.Join(Path.DirectorySeparatorChar.ToString(), arr, 0, arr.Length - 1);

                        if (!allPaths.Contains(tmp))
                        {
                            allPaths.Add(tmp);
                        }
                    }
                }

                // Ordered by version number, so a "V10" folder outranks "V9" and is the one kept.
                allPaths = allPaths.OrderByDescending((item) => VersionOf(Path.GetFileName(item))).ToList();

                // Starts at 1 so the first, highest-versioned folder survives; with V10 and V9
                // only V9 is deleted.
                for (int k = 1; k < allPaths.Count; k++)
                {
                    Directory.Delete(allPaths[k]);
                }
            }

        }


        /// <summary>
        /// Same removal as the instance overload, but rooted at the given folder. It looks for the
        /// config file only in that folder's top level and deletes through
        /// UpgradeManager.DeleteDir.
        /// </summary>
        public static void RemoveLowerVersions(string vehPath, string culture)
        {
            string language = ConvertCulture(culture);

            if (!Directory.Exists(vehPath)) return;

            string[] cfgPaths = Directory.GetFiles(vehPath, language.ToLower() + ".cfg", SearchOption.TopDirectoryOnly);

            if (cfgPaths == null || cfgPaths.Length == 0) return;

            for (int i = 0; i < cfgPaths.Length; i++)
            {
                List<string> allPaths = new List<string>();

                string[] allDbs = Directory.GetFiles(Path.GetDirectoryName(cfgPaths[i]), language + "_DATA.mdb", SearchOption.AllDirectories);

                if (allDbs != null && allDbs.Length > 1)
                {
                    for (int j = 0; j < allDbs.Length; j++)
                    {
                        string[] arr = allDbs[j].Split(new char[] { Path.DirectorySeparatorChar });

                        string tmp = string.Join(Path.DirectorySeparatorChar.ToString(), arr, 0, arr.Length - 1);

                        if (!allPaths.Contains(tmp))
                        {
                            allPaths.Add(tmp);
                        }
                    }
                }

                allPaths = allPaths.OrderByDescending((item) => VersionOf(Path.GetFileName(item))).ToList();

                for (int k = 1; k < allPaths.Count; k++)
                {
                    UpgradeManager.DeleteDir(allPaths[k], false);
                }
            }

        }


    }
}
