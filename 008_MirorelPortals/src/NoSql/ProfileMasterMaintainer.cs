/*
 * Keeps ProfileMaster templates in MongoDB, keyed by Name, and edits them in two ways: direct
 * update operators on one field or array, or read-modify-write where a document is loaded, changed
 * in memory and a field written back. The Get overloads can follow Parent names recursively,
 * handing each loaded parent to its children's Inherit. Firmwares, HardwareModels and Misc are
 * array fields edited element by element or merged in bulk by UpdateNoPackage. Packages is a tree
 * addressed by dot-separated paths that FindPackageProfile resolves, and each package edit writes
 * the whole tree back. Success means the driver's result carries no last-error message.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System.Collections.Generic;
using System.Linq;
using Mirorel.NoSql;

namespace Mirorel.Portals.NoSql
{
    public class ProfileMasterMaintainer : MongoDataMaintainer<ProfileMaster>
    {
        public ProfileMasterMaintainer()
            : base("Diagnosis", "ProfileTemplates")
        { }

        /// <summary>
        /// Loads every profile whose Name is in names in one $in query; names with no document are
        /// simply absent from the result. With loadParent, the collected Parent names are loaded by
        /// one recursive call, which resolves their own parents first, and each result is passed to
        /// the children that name it.
        /// </summary>
        public ProfileMaster[] Get(string[] names, bool loadParent = false)
        {
            if (names == null || names.Length == 0)
                return new ProfileMaster[0];

            var cursor = Collection.Find(Query.In("Name", names.ToBsonValueArray()));
            var list = new List<ProfileMaster>();
            var parents = new List<string>();

            foreach (var p in cursor)
            {
                list.Add(p);
                if (!string.IsNullOrEmpty(p.Parent))
                    parents.Add(p.Parent);
            }

            if (loadParent && parents.Count > 0)
            {
                // Example: A has Parent B, B has Parent C. Get([A], true) reads A, then Get([B],
                // true) reads B and recurses to read C; B inherits C, then A inherits the already
                // resolved B.
                var profiles = Get(parents.ToArray(), loadParent);
                for (int i = 0; i < profiles.Length; i++)
                {
                    // Every profile naming this parent receives the inheritance.
                    foreach (var l in list)
                    {
                        if (profiles[i].Name == l.Parent)
                        {
                            l.Inherit(profiles[i]);
                        }
                    }
                }
            }

            return list.ToArray();
        }

        public ProfileMaster Get(string name, bool loadParent = false)
        {
            // Only the first document with this Name is used; a missing name returns null, and a
            // missing parent leaves the profile without inheritance.
            var profile = Collection.Find(Query.EQ("Name", name)).FirstOrDefault();
            if (profile != null)
            {
                if (loadParent && !string.IsNullOrEmpty(profile.Parent))
                {
                    // The parent arrives with its own parents already applied, so inheritance
                    // flows from the top of the chain down.
                    var parent = Get(profile.Parent, loadParent);
                    if (parent != null)
                        profile.Inherit(parent);
                }
            }

            return profile;
        }

        public bool Add(ProfileMaster data)
        {
            if (data == null || string.IsNullOrEmpty(data.Name))
                return false;

            var col = this.Collection;

            // Name is the key here: an existing document with this Name makes Add return false.
            if (col.Find(Query.EQ("Name", data.Name)).Count() > 0)
                return false;

            var result = col.Insert(data);
            return !result.HasLastErrorMessage;
        }

        public bool Remove(string name)
        {
            // An empty name, or one with no document, counts as already removed and returns true.
            if (string.IsNullOrEmpty(name))
                return true;

            var col = this.Collection;
            var q = Query.EQ("Name", name);
            if (col.Count(q) == 0L)
                return true;
            var result = col.Remove(q);

            return !result.HasLastErrorMessage;
        }

        public bool Update(string name, NameValueObject<object>[] pvs)
        {
            if (string.IsNullOrEmpty(name) || pvs == null || pvs.Length == 0)
                return false;

            var col = this.Collection;
            var q = Query.EQ("Name", name);
            // All pairs go into one $set, the first starting the builder: [{Type,"X"},{Mode,"Y"}]
            // gives {$set:{Type:"X",Mode:"Y"}}. Each value is converted by BsonValue.Create and
            // field names are used as given.
            var bu = MongoDB.Driver.Builders.Update.Set(pvs[0].name, BsonValue.Create(pvs[0].value));
            if (pvs.Length > 1)
            {
                for (int i = 1; i < pvs.Length; i++)
                {
                    var pv = pvs[i];
                    bu = bu.Set(pv.name, BsonValue.Create(pv.value));
                }
            }

            var result = col.Update(q, bu);
            return !result.HasLastErrorMessage;
        }

        public ProfileMaster Clone(string sourceName, string newName)
        {
            if (string.IsNullOrEmpty(sourceName) || string.IsNullOrEmpty(newName))
                return null;

            var col = this.Collection;
            // Both names are queried together so one round trip checks that the source exists and
            // the new name is free.
            var cursor = col.Find(Query.In("Name", new string[] { sourceName, newName }.ToBsonValueArray()));

            // Exactly one match is needed: zero means the source is missing, two means newName is
            // already taken.
            if (cursor.Count() != 1L)
                return null;

            var pf = cursor.FirstOrDefault();
            // The single match may be newName itself, which means the source is absent.
            if (pf.Name != sourceName)
                return null;

            // Clearing Id lets the insert receive a fresh ObjectId instead of reusing the source's
            // _id.
            pf.Id = ObjectId.Empty;
            pf.Name = newName;

            var result = col.Insert(pf);
            return result.HasLastErrorMessage ? null : pf;
        }

        public bool AddFirmwares(string name, FirmwareProperty[] data)
        {
            if (data == null || data.Length == 0)
                return false;
            // Every element must be non-null with a Name, or the whole batch is refused before any
            // write.
            for (int i = 0; i < data.Length; i++)
            {
                var p = data[i];
                if (p == null || string.IsNullOrEmpty(p.Name))
                    return false;
            }

            var q = Query.EQ("Name", name);
            // $addToSet with $each compares whole elements, so a firmware whose Name exists but
            // whose other fields differ is added as a second entry.
            var u = MongoDB.Driver.Builders.Update.AddToSetEachWrapped<FirmwareProperty>("Firmwares", data);
            var result = Collection.Update(q, u);
            return !result.HasLastErrorMessage;
        }

        public bool UpdateFirmware(string name, FirmwareProperty data)
        {
            if (data == null || string.IsNullOrEmpty(data.Name))
                return false;

            // The query must match both the profile and an element with this firmware Name so the
            // positional $ can point at it; no matching element means nothing changes.
            var q = Query.And(Query.EQ("Name", name), Query.EQ("Firmwares.Name", data.Name));
            // The matched element is replaced whole by data, not merged field by field.
            var u = MongoDB.Driver.Builders.Update.SetWrapped<FirmwareProperty>("Firmwares.$", data);
            var result = Collection.Update(q, u);
            return !result.HasLastErrorMessage;
        }

        public bool RemoveFirmware(string name, string firmwareName)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(firmwareName))
                return false;

            var q = Query.EQ("Name", name);
            // $pull removes every element whose Name matches.
            var u = MongoDB.Driver.Builders.Update.Pull("Firmwares", Query.EQ("Name", firmwareName));
            var result = Collection.Update(q, u);
            return !result.HasLastErrorMessage;
        }

        public bool AddHardwareModels(string name, NameValueObject<string>[] data)
        {
            // Entries are keyed by the lowercase name field; only name is required here, value may
            // be empty.
            if (data == null || data.Length == 0)
                return false;
            for (int i = 0; i < data.Length; i++)
            {
                var p = data[i];
                if (p == null || string.IsNullOrEmpty(p.name))
                    return false;
            }

            var q = Query.EQ("Name", name);
            var u = MongoDB.Driver.Builders.Update.AddToSetEachWrapped<NameValueObject<string>>("HardwareModels", data);
            var result = Collection.Update(q, u);
            return !result.HasLastErrorMessage;
        }

        public bool UpdateHardwareModels(string name, NameValueObject<string> data)
        {
            // Unlike adding, updating also needs a non-empty value; the first element with the
            // same name is replaced whole.
            if (data == null || string.IsNullOrEmpty(data.name) || string.IsNullOrEmpty(data.value))
                return false;

            var q = Query.And(Query.EQ("Name", name), Query.EQ("HardwareModels.name", data.name));
            var u = MongoDB.Driver.Builders.Update.SetWrapped<NameValueObject<string>>("HardwareModels.$", data);
            var result = Collection.Update(q, u);
            return !result.HasLastErrorMessage;
        }

        public bool RemoveHardwareModels(string name, string hardwareName)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(hardwareName))
                return false;

            var q = Query.EQ("Name", name);
            // Every hardware model whose name matches is pulled.
            var u = MongoDB.Driver.Builders.Update.Pull("HardwareModels", Query.EQ("name", hardwareName));
            var result = Collection.Update(q, u);
            return !result.HasLastErrorMessage;
        }

        public bool AddMisc(string name, NameValueObject<string>[] data)
        {
            if (data == null || data.Length == 0)
                return false;
            for (int i = 0; i < data.Length; i++)
            {
                var p = data[i];
                if (p == null || string.IsNullOrEmpty(p.name))
                    return false;
            }

            var q = Query.EQ("Name", name);
            // Misc follows the same rules as HardwareModels: whole-element $addToSet, positional
            // replace and $pull by name.
            var u = MongoDB.Driver.Builders.Update.AddToSetEachWrapped<NameValueObject<string>>("Misc", data);
            var result = Collection.Update(q, u);
            return !result.HasLastErrorMessage;
        }

        public bool UpdateMisc(string name, NameValueObject<string> data)
        {
            if (data == null || string.IsNullOrEmpty(data.name) || string.IsNullOrEmpty(data.value))
                return false;

            var q = Query.And(Query.EQ("Name", name), Query.EQ("Misc.name", data.name));
            var u = MongoDB.Driver.Builders.Update.SetWrapped<NameValueObject<string>>("Misc.$", data);
            var result = Collection.Update(q, u);
            return !result.HasLastErrorMessage;
        }

        public bool RemoveMisc(string name, string miscName)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(miscName))
                return false;

            var q = Query.EQ("Name", name);
            var u = MongoDB.Driver.Builders.Update.Pull("Misc", Query.EQ("name", miscName));
            var result = Collection.Update(q, u);
            return !result.HasLastErrorMessage;
        }

        public bool UpdateNoPackage(ProfileMaster data)
        {
            // Merges data into the stored profile: only non-empty strings, non-null collections
            // and times with a value are written, so a field cannot be cleared this way, and
            // Packages is never touched.
            if (data == null || string.IsNullOrEmpty(data.Name))
                return false;

            var q = Query.EQ("Name", data.Name);
            var pf = Collection.Find(q).FirstOrDefault();
            if (pf == null)
                return false;

            // Setting Name to its stored value changes nothing but gives the builder a first
            // operation, so every later field can be chained onto u.
            var u = MongoDB.Driver.Builders.Update.Set("Name", pf.Name);

            if (!string.IsNullOrEmpty(data.Description))
            {
                pf.Description = data.Description;
                u = u.Set("Description", data.Description);
            }

            if (!string.IsNullOrEmpty(data.Parent))
            {
                pf.Parent = data.Parent;
                u = u.Set("Parent", data.Parent);
            }

            if (!string.IsNullOrEmpty(data.Type))
            {
                pf.Type = data.Type;
                u = u.Set("Type", data.Type);
            }

            if (!string.IsNullOrEmpty(data.Product))
            {
                pf.Product = data.Product;
                u = u.Set("Product", data.Product);
            }

            if (!string.IsNullOrEmpty(data.Model))
            {
                pf.Model = data.Model;
                u = u.Set("Model", data.Model);
            }

            if (!string.IsNullOrEmpty(data.Culture))
            {
                pf.Culture = data.Culture;
                u = u.Set("Culture", data.Culture);
            }

            if (!string.IsNullOrEmpty(data.Mode))
            {
                pf.Mode = data.Mode;
                u = u.Set("Mode", data.Mode);
            }

            // Firmwares merge by Name: a stored entry takes Characters, File and Version from
            // data, an unknown one is appended. Stored [{A,v1}] with data [{A,v2},{B,v1}] gives
            // [{A,v2},{B,v1}].
            if (data.Firmwares != null && data.Firmwares.Length > 0)
            {
                if (pf.Firmwares == null || pf.Firmwares.Length == 0)
                {
                    pf.Firmwares = new System.Collections.Generic.List<FirmwareProperty>(data.Firmwares).ToArray();
                }
                else
                {
                    var fs = new System.Collections.Generic.List<FirmwareProperty>(pf.Firmwares);
                    foreach (var f in data.Firmwares)
                    {
                        // The lookup searches the stored array, not fs, so two new entries sharing
                        // a Name in data are both appended.
                        var fp = System.Linq.Enumerable.Where(pf.Firmwares, d => d.Name == f.Name).FirstOrDefault();
                        if (fp != null)
                        {
                            fp.Characters = f.Characters;
                            fp.File = f.File;
                            fp.Version = f.Version;
                        }
                        else
                            fs.Add(f);
                    }
                    pf.Firmwares = fs.ToArray();
                }
                // The merged array is written whole, replacing the stored one.
                u = u.SetWrapped("Firmwares", pf.Firmwares);
            }

            if (data.ProLineInfos != null)
            {
                // ProLineInfos is replaced, not merged, whenever data supplies it, even as an
                // empty array.
                pf.ProLineInfos = data.ProLineInfos;
                u = u.SetWrapped("ProLineInfos", data.ProLineInfos);
            }
            if (data.HardwareModels != null && data.HardwareModels.Length > 0)
            {
                if (pf.HardwareModels == null || pf.HardwareModels.Length == 0)
                {
                    pf.HardwareModels = new System.Collections.Generic.List<NameValueObject<string>>(data.HardwareModels).ToArray();
                }
                else
                {
                    var hs = new System.Collections.Generic.List<NameValueObject<string>>(pf.HardwareModels);
                    foreach (var h in data.HardwareModels)
                    {
                        // Hardware models merge the same way, keyed by name, with only value
                        // copied onto a stored match.
                        var hp = System.Linq.Enumerable.Where(pf.HardwareModels, d => d.name == h.name).FirstOrDefault();
                        if (hp != null)
                        {
                            hp.value = h.value;
                        }
                        else
                            hs.Add(h);
                    }
                    pf.HardwareModels = hs.ToArray();
                }
                u = u.SetWrapped("HardwareModels", pf.HardwareModels);
            }

            if (data.Misc != null && data.Misc.Length > 0)
            {
                if (pf.Misc == null || pf.Misc.Length == 0)
                {
                    pf.Misc = new System.Collections.Generic.List<NameValueObject<string>>(data.Misc).ToArray();
                }
                else
                {
                    var ms = new System.Collections.Generic.List<NameValueObject<string>>(pf.Misc);
                    foreach (var m in data.Misc)
                    {
                        // Misc entries merge by name exactly as hardware models do.
                        var mp = System.Linq.Enumerable.Where(pf.Misc, d => d.name == m.name).FirstOrDefault();
                        if (mp != null)
                        {
                            mp.value = m.value;
                        }
                        else
                            ms.Add(m);
                    }
                    pf.Misc = ms.ToArray();
                }
                u = u.SetWrapped("Misc", pf.Misc);
            }

            if (data.Markets != null)
            {
                // Markets and Dealer are replaced whole whenever non-null.
                pf.Markets = data.Markets;
                u = u.SetWrapped("Markets", data.Markets);
            }

            if (data.Dealer != null)
            {
                pf.Dealer = data.Dealer;
                u = u.SetWrapped("Dealer", data.Dealer);
            }

            if(data.StartTime.HasValue)
            {
                pf.StartTime = data.StartTime;
                u = u.Set("StartTime", pf.StartTime.Value);
            }

            if (data.EndTime.HasValue)
            {
                pf.EndTime = data.EndTime;
                u = u.Set("EndTime", pf.EndTime.Value);
            }

            // All collected fields go out in one update of the first document with this Name.
            var result = Collection.Update(q, u);
            return !result.HasLastErrorMessage;
        }

        public bool UpdatePackageProfile(string name, string pkgTree, PackageProfile data)
        {
            var q = Query.EQ("Name", name);
            // The profile is read, the node at pkgTree changed in memory, and the whole Packages
            // tree written back.
            var profile = Collection.Find(q).FirstOrDefault();
            if (profile == null)
                return false;

            // A profile without a package tree yields null here, so the call returns false.
            var pkg = FindPackageProfile(pkgTree, profile.Packages);
            if (pkg == null)
                return false;

            // Only settings supplied in data overwrite the node: nullable counts when HasValue,
            // lists when non-null; the node's Name and List are kept.
            if (data.LangNum.HasValue)
                pkg.LangNum = data.LangNum;
            if (data.Langs != null)
                pkg.Langs = data.Langs;
            if (data.ZoneNum.HasValue)
                pkg.ZoneNum = data.ZoneNum;
            if (data.Zones != null)
                pkg.Zones = data.Zones;
            if (data.VehNum.HasValue)
                pkg.VehNum = data.VehNum;
            if (data.Vehs != null)
                pkg.Vehs = data.Vehs;
            if (data.FuelNum.HasValue)
                pkg.FuelNum = data.FuelNum;
            if (data.Fuels != null)
                pkg.Fuels = data.Fuels;
            if (data.ShowVers.HasValue)
                pkg.ShowVers = data.ShowVers;
            if (data.PCTool.HasValue)
                pkg.PCTool = data.PCTool;
            if (data.CateNum.HasValue)
                pkg.CateNum = data.CateNum;
            if (data.Cates != null)
                pkg.Cates = data.Cates;

            var result = Collection.Update(q, MongoDB.Driver.Builders.Update.SetWrapped("Packages", profile.Packages));
            return !result.HasLastErrorMessage;
        }

        public bool AddPackageProfile(string name, string pkgTree, PackageProfile data)
        {
            var q = Query.EQ("Name", name);
            var profile = Collection.Find(q).FirstOrDefault();
            if (profile == null)
                return false;

            // pkgTree names the parent node, e.g. "Root.Cars"; data becomes its last child,
            // reached later as "Root.Cars." plus data's Name.
            var pkg = FindPackageProfile(pkgTree, profile.Packages);
            if (pkg == null)
                return false;

            // A node with no List gets a new one-element array; no check is made for a child with
            // the same Name.
            if (pkg.List == null)
            {
                pkg.List = new PackageProfile[] { data };
            }
            else
            {
                var tmp = pkg.List.ToList();
                tmp.Add(data);
                pkg.List = tmp.ToArray();
            }

            var result = Collection.Update(q, MongoDB.Driver.Builders.Update.SetWrapped("Packages", profile.Packages));
            return !result.HasLastErrorMessage;
        }

        public bool RemovePackageProfile(string name, string pkgTree)
        {
            var q = Query.EQ("Name", name);
            var profile = Collection.Find(q).FirstOrDefault();
            if (profile == null)
                return false;

            PackageProfile pkg = null;

            MongoDB.Driver.WriteConcernResult result = null;
            // A path with no dot is taken as the root: Packages is set to null and the whole tree
            // goes, without comparing the path to the root's Name.
            if (pkgTree.IndexOf('.') == -1)
            {
                //remove all packages
                result = Collection.Update(q, MongoDB.Driver.Builders.Update.Set("Packages", BsonNull.Value));
            }
            else
            {
                // Otherwise the path splits at its last dot: "Root.Cars.Petrol" gives parent
                // "Root.Cars" and child "Petrol".
                int indexLastDot = pkgTree.LastIndexOf('.');
                pkg = FindPackageProfile(pkgTree.Substring(0, indexLastDot), profile.Packages);
                if (pkg == null)
                    return false;

                // A parent without children returns false; otherwise every child with the last
                // segment's name is dropped, and if none match the unchanged tree is still written
                // and true returned.
                if (pkg.List == null || pkg.List.Length == 0)
                    return false;
                var lastNode = pkgTree.Substring(indexLastDot + 1);
                pkg.List = pkg.List.Where(d => d.Name != lastNode).ToArray();

                result = Collection.Update(q, MongoDB.Driver.Builders.Update.SetWrapped("Packages", profile.Packages));
            }

            return !result.HasLastErrorMessage;
        }

        /// <summary>
        /// Walks a dot path segment by segment. A root matches only when the path is its whole
        /// name or its name followed by a dot. A null root gives null. The first child whose
        /// subtree resolves wins.
        /// </summary>
        private PackageProfile FindPackageProfile(string tree, PackageProfile root)
        {
            // The dot check keeps root "Root" from matching "Rooted.X".
            if (root == null || (tree != root.Name && !tree.StartsWith(root.Name + ".")))
                return null;
            // Stripping the name and its dot leaves the rest of the path: "Root.Cars.Petrol" under
            // root "Root" becomes "Cars.Petrol", tried against each child.
            var child = tree.Length > root.Name.Length ? tree.Remove(0, root.Name.Length + 1) : string.Empty;
            if (string.IsNullOrEmpty(child))
                return root;
            // Path segments remain but the node has no children, so nothing matches.
            if (root.List == null || root.List.Length == 0)
                return null;

            PackageProfile pkg = null;
            foreach (var p in root.List)
            {
                pkg = FindPackageProfile(child, p);
                if (pkg != null)
                    return pkg;
            }

            return null;
        }

        public bool Replace(ProfileMaster data)
        {
            // Works as insert-or-replace: every document with this Name is removed, then data is
            // inserted.
            if (data == null || string.IsNullOrEmpty(data.Name))
                return false;

            var col = this.Collection;

            if (col.Remove(Query.EQ("Name", data.Name)).HasLastErrorMessage)
                return false;

            // Removal and insert are separate writes; if the insert reports an error, no document
            // with this Name remains.
            var result = col.Insert(data);
            return !result.HasLastErrorMessage;
        }
    }
}
