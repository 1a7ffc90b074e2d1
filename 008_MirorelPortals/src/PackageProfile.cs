/*
 * Describes a tree of named package profiles. Each profile holds optional count limits, condition
 * sets, and named per-version and per-language conditions, with its child profiles in List.
 * Inherit fills a profile's unset fields from a parent and merges child lists by Name, IsSubsetOf
 * checks that one profile asks for no more than another, and Clone copies a profile and its
 * subtree. The two path lookups walk dot-separated names from a root down through List. In
 * inherited mode they clone each node on the way and call Inherit with the node above, so settings
 * flow down the path.
 */
namespace Mirorel.Portals
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Mirorel.Enterprise;

    public class PackageProfile
    {
        public string Name { get; set; }

        /// <summary>
        /// Optional limit; null means not set, so Inherit fills it from a parent and IsSubsetOf
        /// skips the comparison.
        /// </summary>
        public int? LangNum { get; set; }

        public ConditionObject Langs { get; set; }

        public int? ZoneNum { get; set; }

        public ConditionObject Zones { get; set; }

        public int? VehNum { get; set; }

        public ConditionObject Vehs { get; set; }

        public int? PackageNum { get; set; }

        public ConditionObject Packages { get; set; }

        public int? FuelNum { get; set; }

        public ConditionObject Fuels { get; set; }

        /// <summary>
        /// Named condition entries; Inherit and IsSubsetOf match them by name and use only the
        /// first entry with a given name.
        /// </summary>
        public NameValueObject<ConditionObject>[] PackageVers { get; set; }

        public NameValueObject<ConditionObject>[] PackageLangs { get; set; }

        public int? ShowVers { get; set; }

        public bool? PCTool { get; set; }

        public int? CateNum { get; set; }

        public ConditionObject Cates { get; set; }

        /// <summary>
        /// Child profiles, matched by Name in Inherit and in the path lookups.
        /// </summary>
        public PackageProfile[] List { get; set; }

        /// <summary>
        /// Fills each field this profile leaves null from the parent, so values set here win and
        /// the parent's objects are taken by reference, not copied. Name is never changed, and a
        /// null parent leaves the profile untouched.
        /// </summary>
        public void Inherit(PackageProfile parent)
        {
            if (parent == null)
                return;
            if (this.LangNum == null && parent.LangNum != null)//1
                this.LangNum = parent.LangNum;
            if (this.Langs == null && parent.Langs != null)//2
                this.Langs = parent.Langs;
            if (this.ZoneNum == null && parent.ZoneNum != null)//3
                this.ZoneNum = parent.ZoneNum;
            if (this.Zones == null && parent.Zones != null)//4
                this.Zones = parent.Zones;
            if (this.VehNum == null && parent.VehNum != null)//5
                this.VehNum = parent.VehNum;
            if (this.Vehs == null && parent.Vehs != null)//6
                this.Vehs = parent.Vehs;
            if (this.PackageNum == null && parent.PackageNum != null)//7
                this.PackageNum = parent.PackageNum;
            if (this.Packages == null && parent.Packages != null)//8
                this.Packages = parent.Packages;
            if (this.FuelNum == null && parent.FuelNum != null)//9
                this.FuelNum = parent.FuelNum;
            if (this.Fuels == null && parent.Fuels != null)//10
                this.Fuels = parent.Fuels;

            // Merges by name: this profile's entries come first, parent entries with new names are
            // appended, and an entry with a null value takes the parent's value. For example, own
            // [v1=null] with parent [v1=X, v2=Y] gives [v1=X, v2=Y].
            List<NameValueObject<ConditionObject>> pvers = new List<NameValueObject<ConditionObject>>();
            if (this.PackageVers != null && this.PackageVers.Length > 0)
                pvers.AddRange(this.PackageVers);
            if (parent.PackageVers != null && parent.PackageVers.Length > 0)
            {
                foreach (var pv in parent.PackageVers)
                {
                    NameValueObject<ConditionObject> found = pvers.Where(d => d.name == pv.name).FirstOrDefault();
                    if (found == null)
                        pvers.Add(pv);
                    else
                    {
                        // found is the same object held in this.PackageVers, so the value is
                        // written into that entry in place, not into a copy.
                        if (found.value == null && pv.value != null)
                            found.value = pv.value;
                    }
                }
            }
            // When both sides are null or empty the field keeps its old value, null or an empty
            // array.
            if (pvers.Count > 0)
                this.PackageVers = pvers.ToArray();

            // The list is reused for the language entries, so it must be emptied first or version
            // entries would end up in PackageLangs.
            pvers.Clear();
            if (this.PackageLangs != null && this.PackageLangs.Length > 0)
                pvers.AddRange(this.PackageLangs);
            if (parent.PackageLangs != null && parent.PackageLangs.Length > 0)
            {
                foreach (var pv in parent.PackageLangs)
                {
                    NameValueObject<ConditionObject> found = pvers.Where(d => d.name == pv.name).FirstOrDefault();
                    if (found == null)
                        pvers.Add(pv);
                    else
                    {
                        if (found.value == null && pv.value != null)
                            found.value = pv.value;
                    }
                }
            }
            if (pvers.Count > 0)
                this.PackageLangs = pvers.ToArray();

            if (this.ShowVers == null && parent.ShowVers != null)//13
                this.ShowVers = parent.ShowVers;
            if (this.PCTool == null && parent.PCTool != null)//14
                this.PCTool = parent.PCTool;
            if (this.CateNum == null && parent.CateNum != null)//15
                this.CateNum = parent.CateNum;
            if (this.Cates == null && parent.Cates != null)//16
                this.Cates = parent.Cates;
            // Children merge by Name only when both sides have some: a matching child inherits
            // from the parent's child recursively, and unmatched parent children are appended as
            // shared references. With no own children, the parent's array itself is taken.
            if (this.List != null && this.List.Length > 0)
            {
                if (parent.List != null && parent.List.Length > 0)
                {
                    List<PackageProfile> lists = new List<PackageProfile>();
                    lists.AddRange(this.List);
                    foreach (var pl in parent.List)
                    {
                        var found = lists.Where(d => d.Name == pl.Name).FirstOrDefault();
                        if (found == null)
                            lists.Add(pl);
                        else
                        {
                            // Inherit runs on the child object stored in this.List, so that
                            // existing child is changed in place.
                            found.Inherit(pl);
                        }
                    }
                    this.List = lists.ToArray();
                }
            }
            else if (parent.List != null && parent.List.Length > 0)
                this.List = parent.List;
        }

        /// <summary>
        /// Returns true when this profile asks for no more than the parent allows. Names must
        /// match, and each numeric limit fails only when both sides set it and this value is
        /// larger: LangNum 6 against 5 fails, while 3 against 5, or null on either side, passes.
        /// Condition sets are compared only when both are non-null and IsValid. A null parent
        /// throws at the Name check.
        /// </summary>
        public bool IsSubsetOf(PackageProfile parent)
        {
            if (this.Name != parent.Name)
                return false;

            if (this.LangNum != null && parent.LangNum != null && this.LangNum > parent.LangNum)
                return false;
            if (this.Langs != null && this.Langs.IsValid() && parent.Langs != null && parent.Langs.IsValid() && !this.Langs.IsSubsetOf(parent.Langs))
                return false;
            if (this.ZoneNum != null && parent.ZoneNum != null && this.ZoneNum > parent.ZoneNum)
                return false;
            if (this.Zones != null && this.Zones.IsValid() && parent.Zones != null && parent.Zones.IsValid() && !this.Zones.IsSubsetOf(parent.Zones))
                return false;
            if (this.VehNum != null && parent.VehNum != null && this.VehNum > parent.VehNum)
                return false;
            if (this.Vehs != null && this.Vehs.IsValid() && parent.Vehs != null && parent.Vehs.IsValid() && !this.Vehs.IsSubsetOf(parent.Vehs))
                return false;
            if (this.PackageNum != null && parent.PackageNum != null && this.PackageNum > parent.PackageNum)
                return false;
            if (this.Packages != null && this.Packages.IsValid() && parent.Packages != null && parent.Packages.IsValid() && !this.Packages.IsSubsetOf(parent.Packages))
                return false;
            if (this.FuelNum != null && parent.FuelNum != null && this.FuelNum > parent.FuelNum)
                return false;
            if (this.Fuels != null && this.Fuels.IsValid() && parent.Fuels != null && parent.Fuels.IsValid() && !this.Fuels.IsSubsetOf(parent.Fuels))
                return false;

            // Each named entry here must exist in the parent and be a subset of it; the check is
            // skipped when either side has no entries, or the entry has no value on either side.
            if (this.PackageVers != null && this.PackageVers.Length > 0 && parent.PackageVers != null && parent.PackageVers.Length > 0)
            {
                foreach (var pv in this.PackageVers)
                {
                    var found = parent.PackageVers.Where(d => d.name == pv.name).FirstOrDefault();
                    if (found == null)
                        return false;
                    if (pv.value != null && found.value != null && !pv.value.IsSubsetOf(found.value))
                        return false;
                }
            }
            if (this.PackageLangs != null && this.PackageLangs.Length > 0 && parent.PackageLangs != null && parent.PackageLangs.Length > 0)
            {
                foreach (var pv in this.PackageLangs)
                {
                    var found = parent.PackageLangs.Where(d => d.name == pv.name).FirstOrDefault();
                    if (found == null)
                        return false;
                    if (pv.value != null && found.value != null && !pv.value.IsSubsetOf(found.value))
                        return false;
                }
            }
            if (this.ShowVers != null && parent.ShowVers != null && this.ShowVers > parent.ShowVers)
                return false;
            // Fails only for true here against false in the parent; null on either side or false
            // here passes.
            if (this.PCTool != null && parent.PCTool != null && this.PCTool == true && parent.PCTool == false)
                return false;
            if (this.CateNum != null && parent.CateNum != null && this.CateNum > parent.CateNum)
                return false;
            if (this.Cates != null && this.Cates.IsValid() && parent.Cates != null && parent.Cates.IsValid() && !this.Cates.IsSubsetOf(parent.Cates))
                return false;
            // Child profiles in List are not compared, so nodes below this one do not affect the
            // result.
            return true;
        }

        /// <summary>
        /// Builds a new profile with the same values, calling Clone on each condition object,
        /// creating new name/value entries and cloning every child in List recursively, so the
        /// copy's entries and children are separate objects from this profile's.
        /// </summary>
        public PackageProfile Clone()
        {
            PackageProfile ret = new PackageProfile()
            {
                CateNum = this.CateNum,
                Cates = (this.Cates == null) ? null : this.Cates.Clone(),
                FuelNum = this.FuelNum,
                Fuels = (this.Fuels == null) ? null : this.Fuels.Clone(),
                LangNum = this.LangNum,
                Langs = (this.Langs == null) ? null : this.Langs.Clone(),
                Name = this.Name,
                PackageNum = this.PackageNum,
                Packages = (this.Packages == null) ? null : this.Packages.Clone(),
                PCTool = this.PCTool,
                ShowVers = this.ShowVers,
                VehNum = this.VehNum,
                Vehs = (this.Vehs == null) ? null : this.Vehs.Clone(),
                ZoneNum = this.ZoneNum,
                Zones = (this.Zones == null) ? null : this.Zones.Clone(),
            };
            if (this.PackageLangs != null)
            {
                ret.PackageLangs = new NameValueObject<ConditionObject>[this.PackageLangs.Length];
                for (int i = 0; i < this.PackageLangs.Length; i++)
                {
                    ret.PackageLangs[i] = new NameValueObject<ConditionObject>() { name = this.PackageLangs[i].name, value = (this.PackageLangs[i].value == null) ? null : this.PackageLangs[i].value.Clone() };
                }
            }
            if (this.PackageVers != null)
            {
                ret.PackageVers = new NameValueObject<ConditionObject>[this.PackageVers.Length];
                for (int i = 0; i < this.PackageVers.Length; i++)
                {
                    ret.PackageVers[i] = new NameValueObject<ConditionObject>() { name = this.PackageVers[i].name, value = (this.PackageVers[i].value == null) ? null : this.PackageVers[i].value.Clone() };
                }
            }
            if (this.List != null)
            {
                ret.List = new PackageProfile[this.List.Length];
                for (int i = 0; i < ret.List.Length; i++)
                {
                    ret.List[i] = this.List[i].Clone();
                }
            }
            return ret;
        }

        /// <summary>
        /// Walks a dot-separated path such as "root.a.b" from parent: the first name must equal
        /// parent.Name and each further name selects a child of the node reached so far. An empty
        /// path or "." returns parent itself. In plain mode the stored node is returned; with
        /// inherited set, a value set only on root reaches the result for b through a.
        /// </summary>
        public static PackageProfile FindPackageProfileInTree(PackageProfile parent, string path, bool inherited = false)
        {
            if (string.IsNullOrEmpty(path) || path == ".")
                return parent;

            string[] tokens = path.Split('.');
            // A null parent throws here when the path is not empty.
            if (parent.Name != tokens[0])
                return null;
            if (tokens.Length == 1)
                return parent;

            // A root without children gives null for any longer path, unlike GetNodeValidProfile,
            // which returns the root.
            if (parent.List == null || parent.List.Length == 0)
                return null;

            // Token 0 was the root's own name, so the walk starts at the first child name.
            int i = 1;
            PackageProfile ret = parent;
            for (; i < tokens.Length; i++)
            {
                string curToken = tokens[i];
                // A node with no children ends the walk and is returned as the deepest match, in
                // both modes.
                if (ret.List == null || ret.List.Length == 0)
                    break;
                foreach (var child in ret.List)
                {
                    if (child.Name == curToken)
                    {
                        // Each child on the path is cloned, so inheriting changes the clones and not
                        // the stored tree, even where a clone took its parent's children.
                        PackageProfile child2 = inherited ? child.Clone() : child;
                        if (inherited)
                            child2.Inherit(ret);
                        ret = child2;
                        break;
                    }
                }
                if (ret.Name != curToken)
                {
                    // No child matched, so ret still holds the node above; inherited mode returns
                    // that deepest node, while plain mode returns null.
                    if (inherited)
                        break;

                    ret = null;
                    break;
                }

            }
            return ret;
        }

        /// <summary>
        /// Same walk as FindPackageProfileInTree but from this profile, except that a root without
        /// children returns this for any path whose first name matches, rather than null.
        /// </summary>
        public PackageProfile GetNodeValidProfile(string path, bool inherited = false)
        {
            if (string.IsNullOrEmpty(path) || path == ".")
                return this;

            string[] tokens = path.Split('.');
            if (this.Name != tokens[0])
                return null;
            if (tokens.Length == 1)
                return this;

            if (this.List == null || this.List.Length == 0)
                return this;

            int i = 1;
            PackageProfile ret = this;
            for (; i < tokens.Length; i++)
            {
                string curToken = tokens[i];
                if (ret.List == null || ret.List.Length == 0)
                    break;
                foreach (var child in ret.List)
                {
                    if (child.Name == curToken)
                    {
                        PackageProfile child2 = inherited ? child.Clone() : child;
                        if (inherited)
                            child2.Inherit(ret);
                        ret = child2;
                        break;
                    }
                }
                if (ret.Name != curToken)
                {
                    if (inherited)
                        break;

                    ret = null;
                    break;
                }
            }
            return ret;
        }
    }
}
