/*
 * Models a filter condition as a ConditionType plus a list of string operands, with checks over
 * it. IsValid tests whether the operand count suits the type. IsSubsetOf decides whether this
 * condition is covered by a master condition. UnionSet merges two conditions into one that admits
 * both, and Clone copies one. Set-style types (EQ, IN, OR, AND) compare operands by string
 * equality, while range types (GE, GT, LE, LT) compare them with string.CompareTo, so their
 * ordering is textual rather than numeric. Many branches read Expr[0] without checking its length,
 * so both sides are expected to satisfy IsValid first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mirorel.Enterprise;

namespace Mirorel.Portals
{
    /// <summary>
    /// 条件描述对象
    /// </summary>
    public class ConditionObject
    {
        /// <summary>
        /// 条件类型
        /// </summary>
        public ConditionType Cond
        {
            get;
            set;
        }
        /// <summary>
        /// 条件表达式
        /// </summary>
        public string[] Expr
        {
            get;
            set;
        }

        /// <summary>
        /// 判断是否为有效的描述对象
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // Operand count rules: AND and OR need at least two entries, and the comparison types
            // and IN need at least one. IGN, NEQ, NIN and NOT pass even when Expr is null, and any
            // other enum value is invalid.
            switch (Cond)
            {
                case ConditionType.AND:
                case ConditionType.OR:
                    return (Expr != null && Expr.Length >= 2);
                case ConditionType.EQ:
                case ConditionType.GE:
                case ConditionType.GT:
                case ConditionType.IN:
                case ConditionType.LE:
                case ConditionType.LT:
                    return (Expr != null && Expr.Length >= 1);
                case ConditionType.IGN:
                case ConditionType.NEQ:
                case ConditionType.NIN:
                case ConditionType.NOT:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// 判断是否为指定描述对象的子集
        /// </summary>
        /// <param name="master"></param>
        /// <returns>
        /// 如果为指定描述对象的子集返回 true, 否则返回 false
        /// </returns>
        public bool IsSubsetOf(ConditionObject master)
        {
            // A missing master places no restriction, so any condition counts as its subset.
            if (master == null)
            {
                return true;
            }
            switch (master.Cond)
            {
                // Under an AND master this condition must also be AND with the same operands; the
                // order-insensitive comparison is done by HelperRoutines.ItemEqualsNoOrder.
                case ConditionType.AND:
                    {
                        return Cond == ConditionType.AND && HelperRoutines.ItemEqualsNoOrder(master.Expr, Expr);
                    }
                case ConditionType.EQ:
                case ConditionType.OR:
                    {
                        // EQ and OR masters are both treated as a list of allowed values, and this
                        // condition must be a single-valued EQ or IN whose value appears in that
                        // list. For example, EQ ["b"] against OR ["a","b"] gives true, while IN
                        // ["a","b"] gives false because it has two entries. Both Expr arrays must
                        // be non-null here, otherwise the access throws NullReferenceException.
                        return (Cond == ConditionType.EQ || Cond == ConditionType.IN)
                            && Expr.Length == 1
                            && master.Expr.Contains(Expr[0]);
                    }
                case ConditionType.GE:
                    {
                        // Under a GE master every operand of a list-type condition must compare at
                        // or above master.Expr[0]; a single-bound condition is checked through its
                        // first operand only.
                        switch (Cond)
                        {
                            case ConditionType.IN:
                            case ConditionType.AND:
                            case ConditionType.OR:
                                {
                                    foreach (var i in Expr)
                                    {
                                        // Comparison is string.CompareTo, so "10" sorts below "9",
                                        // and IN ["10"] fails against GE ["9"].
                                        if (i.CompareTo(master.Expr[0]) < 0)
                                        {
                                            return false;
                                        }
                                    }
                                    return true;
                                }
                            case ConditionType.GE:
                            case ConditionType.GT:
                            case ConditionType.EQ:
                                {
                                    // A GT or EQ child with the same bound as the GE master
                                    // passes, since >= 0 accepts equality: GT ["5"] under GE ["5"]
                                    // is true.
                                    return Expr[0].CompareTo(master.Expr[0]) >= 0;
                                }
                            default:
                                return false;
                        }
                    }
                case ConditionType.GT:
                    {
                        switch (Cond)
                        {
                            case ConditionType.IN:
                            case ConditionType.AND:
                            case ConditionType.OR:
                                {
                                    foreach (var i in Expr)
                                    {
                                        // This check is strict: an operand equal to the GT bound
                                        // fails, so IN ["5","6"] under GT ["5"] is false.
                                        if (i.CompareTo(master.Expr[0]) <= 0)
                                        {
                                            return false;
                                        }
                                    }
                                    return true;
                                }
                            case ConditionType.GE:
                            case ConditionType.GT:
                            case ConditionType.EQ:
                                {
                                    // Here even a GE child with the same bound fails, because > 0
                                    // rejects equality: GE ["5"] under GT ["5"] is false.
                                    return Expr[0].CompareTo(master.Expr[0]) > 0;
                                }
                            default:
                                return false;
                        }
                    }
                case ConditionType.IN:
                    {
                        // An IN master admits IN or EQ children; the test that this operand list
                        // is contained in master.Expr is delegated to HelperRoutines.Contains.
                        return (Cond == ConditionType.IN || Cond == ConditionType.EQ) && HelperRoutines.Contains(master.Expr, Expr);
                    }
                case ConditionType.LE:
                    {
                        switch (Cond)
                        {
                            case ConditionType.IN:
                            case ConditionType.AND:
                            case ConditionType.OR:
                                {
                                    foreach (var i in Expr)
                                    {
                                        // Any operand above the LE bound rejects the whole list.
                                        if (i.CompareTo(master.Expr[0]) > 0)
                                        {
                                            return false;
                                        }
                                    }
                                    return true;
                                }
                            case ConditionType.LE:
                            case ConditionType.LT:
                            case ConditionType.EQ:
                                {
                                    // LT, LE or EQ children pass when their first operand is at or
                                    // below the bound: LT ["5"] under LE ["5"] is true.
                                    return Expr[0].CompareTo(master.Expr[0]) <= 0;
                                }
                            default:
                                return false;
                        }
                    }
                case ConditionType.LT:
                    {
                        switch (Cond)
                        {
                            case ConditionType.IN:
                            case ConditionType.AND:
                            case ConditionType.OR:
                                {
                                    foreach (var i in Expr)
                                    {
                                        // An operand equal to the LT bound fails, so the whole
                                        // list must lie strictly below it.
                                        if (i.CompareTo(master.Expr[0]) >= 0)
                                        {
                                            return false;
                                        }
                                    }
                                    return true;
                                }
                            case ConditionType.LE:
                            case ConditionType.LT:
                            case ConditionType.EQ:
                                {
                                    // LE ["5"] under LT ["5"] is false because equality is
                                    // rejected.
                                    return Expr[0].CompareTo(master.Expr[0]) < 0;
                                }
                            default:
                                return false;
                        }
                    }
                case ConditionType.IGN:
                    {
                        // IGN as master accepts every child condition, including ones whose Expr
                        // is null.
                        return true;
                    }
                case ConditionType.NOT:
                    {
                        // A NOT master excludes master.Expr[0]. List children pass when they do
                        // not include it, an EQ child passes when its value differs, and a NIN
                        // child passes when it already excludes that value. NOT or NEQ children
                        // pass only when they exclude exactly the same value. master.Expr needs at
                        // least one entry here, otherwise indexing throws.
                        switch (Cond)
                        {
                            case ConditionType.AND:
                            case ConditionType.IN:
                                return !Expr.Contains(master.Expr[0]);
                            case ConditionType.EQ:
                                // string != compares values, not references, so EQ ["a"] under NOT
                                // ["a"] is false and EQ ["b"] is true.
                                return Expr[0] != master.Expr[0];
                            case ConditionType.NIN:
                                return Expr.Contains(master.Expr[0]);
                            case ConditionType.NOT:
                            case ConditionType.NEQ:
                                return Expr[0] == master.Expr[0];
                            default:
                                return false;
                        }
                    }
                case ConditionType.NIN:
                    {
                        // A NIN master forbids every value in master.Expr, and a list child passes
                        // only if none of its operands is forbidden. For example, IN ["a","c"]
                        // under NIN ["b"] is true and IN ["a","b"] is false.
                        switch (Cond)
                        {
                            case ConditionType.AND:
                            case ConditionType.IN:
                            case ConditionType.OR:
                                {
                                    foreach (var i in Expr)
                                    {
                                        if (master.Expr.Contains(i))
                                        {
                                            return false;
                                        }
                                    }
                                    return true;
                                }
                            case ConditionType.EQ:
                                {
                                    return !master.Expr.Contains(Expr[0]);
                                }
                            case ConditionType.NIN:
                                {
                                    // A NIN child must exclude at least everything the master
                                    // excludes. The check goes to HelperRoutines.Contains with
                                    // this Expr as the first argument, the reverse order from the
                                    // IN master case.
                                    return HelperRoutines.Contains(Expr, master.Expr);
                                }
                            default:
                                return false;
                        }
                    }
                case ConditionType.NEQ:
                    {
                        // A NEQ master is handled like NOT, but it also accepts range children
                        // whose bound lies strictly past the excluded value. GT ["5"] or GE ["5"]
                        // under NEQ ["4"] is true, while GE ["4"] is false.
                        switch (Cond)
                        {
                            case ConditionType.AND:
                            case ConditionType.IN:
                            case ConditionType.OR:
                                return !Expr.Contains(master.Expr[0]);
                            case ConditionType.EQ:
                                return Expr[0] != master.Expr[0];
                            case ConditionType.GE:
                            case ConditionType.GT:
                                return Expr[0].CompareTo(master.Expr[0]) > 0;
                            case ConditionType.LE:
                            case ConditionType.LT:
                                return Expr[0].CompareTo(master.Expr[0]) < 0;
                            case ConditionType.NEQ:
                            case ConditionType.NOT:
                                return Expr[0] == master.Expr[0];
                            case ConditionType.NIN:
                                return Expr.Contains(master.Expr[0]);
                            default:
                                return false;
                        }
                    }
                default:
                    {
                        // Any other master type, including unknown enum values, rejects the child.
                        return false;
                    }
            }
        }
        /// <summary>
        /// 获取两个描述对象的结合
        /// </summary>
        /// <param name="data"></param>
        /// <returns>
        /// 包含当前描述对象和指定描述对象的描述对象
        /// </returns>
        public ConditionObject UnionSet(ConditionObject data)
        {
            // An absent or invalid argument returns this same instance, and an invalid this
            // returns data itself. Neither case copies, so later changes to the result affect that
            // input.
            if (data == null || !data.IsValid())
            {
                return this;
            }
            if (!IsValid())
            {
                return data;
            }
            ConditionObject newObj = new ConditionObject();
            List<string> arr = new List<string>();
            // Results depend on the pair of types. Set-like with set-like gives IN of the merged
            // values, and a set-like or exclusion side paired with IGN gives the IGN object.
            // Set-like with an exclusion gives NIN, and two exclusions give NIN of their shared
            // values. The remaining combinations with GE, GT, LE or LT fall through to null,
            // except that an IGN this is returned whatever data is.
            switch (Cond)
            {
                case ConditionType.IN:
                case ConditionType.OR:
                case ConditionType.AND:
                case ConditionType.EQ:
                    {
                        switch (data.Cond)
                        {
                            case ConditionType.IN:
                            case ConditionType.OR:
                            case ConditionType.AND:
                            case ConditionType.EQ:
                                // Values keep their order: this condition's operands come first,
                                // then data operands not already present. IN ["a","b"] with EQ
                                // ["b","c"] gives IN ["a","b","c"], and duplicates already inside
                                // this Expr are kept.
                                newObj.Cond = ConditionType.IN;
                                arr.AddRange(Expr);
                                foreach (var item in data.Expr)
                                {
                                    if (!arr.Contains(item))
                                    {
                                        arr.Add(item);
                                    }
                                }
                                newObj.Expr = arr.ToArray();
                                return newObj;
                            case ConditionType.LT:
                            case ConditionType.LE:
                            case ConditionType.GT:
                            case ConditionType.GE:
                                break;
                            case ConditionType.IGN:
                                // IGN admits everything, so the union is the IGN object itself,
                                // returned without copying.
                                return data;
                            case ConditionType.NOT:
                            case ConditionType.NIN:
                            case ConditionType.NEQ:
                                // Only values that this set-like condition does not admit stay
                                // excluded: IN ["a"] with NIN ["a","b"] gives NIN ["b"].
                                // List.Remove drops one occurrence per call, and a null data.Expr
                                // gives NIN with an empty array.
                                newObj.Cond = ConditionType.NIN;
                                if (data.Expr != null)
                                {
                                    arr.AddRange(data.Expr);
                                    foreach (var item in Expr)
                                    {
                                        if (data.Expr.Contains(item))
                                        {
                                            arr.Remove(item);
                                        }
                                    }
                                }
                                newObj.Expr = arr.ToArray();
                                return newObj;
                        }
                        // Range data drops out of this switch to the shared null return.
                        break;
                    }
                // A valid range this is never merged; it reaches the null return at the end
                // whatever the valid data is.
                case ConditionType.LT:
                case ConditionType.LE:
                case ConditionType.GT:
                case ConditionType.GE:
                    break;
                case ConditionType.IGN:
                    return this;
                case ConditionType.NOT:
                case ConditionType.NIN:
                case ConditionType.NEQ:
                    {
                        switch (data.Cond)
                        {
                            case ConditionType.IN:
                            case ConditionType.OR:
                            case ConditionType.AND:
                            case ConditionType.EQ:
                                // The exclusion still holds except for the values data includes,
                                // as in the mirrored branch: NIN ["a","b"] with IN ["a"] gives NIN ["b"].
                                newObj.Cond = ConditionType.NIN;
                                if (Expr != null)
                                {
                                    arr.AddRange(Expr);
                                    foreach (var item in data.Expr)
                                    {
                                        if (arr.Contains(item))
                                        {
                                            arr.Remove(item);
                                        }
                                    }
                                }
                                newObj.Expr = arr.ToArray();
                                return newObj;
                            case ConditionType.LT:
                            case ConditionType.LE:
                            case ConditionType.GT:
                            case ConditionType.GE:
                                break;
                            case ConditionType.IGN:
                                return data;
                            case ConditionType.NOT:
                            case ConditionType.NIN:
                            case ConditionType.NEQ:
                                // Two exclusions combine into the values both of them exclude: NIN
                                // ["a","b"] with NEQ ["b","c"] gives NIN ["b"]. If either Expr is
                                // null, the result is NIN with an empty array.
                                newObj.Cond = ConditionType.NIN;
                                if (data.Expr != null && Expr != null)
                                {
                                    arr.AddRange(data.Expr.Intersect(Expr));
                                }
                                newObj.Expr = arr.ToArray();
                                return newObj;
                        }
                        break;
                    }
            }
            // Reached for the range combinations; callers get null here rather than a merged
            // condition and must handle it.
            return null;
        }
        /// <summary>
        /// 复制对象
        /// </summary>
        /// <returns>
        /// 当前对象的副本
        /// </returns>
        public ConditionObject Clone()
        {
            ConditionObject ret = new ConditionObject()
            {
                Cond = Cond
            };
            // The elements are strings, which are immutable, so copying the references gives an
            // independent array; a null Expr stays null in the clone.
            if (Expr != null)
            {
                ret.Expr = new string[Expr.Length];
                for (int i = 0; i < Expr.Length; i++)
                {
                    ret.Expr[i] = Expr[i];
                }
            }
            return ret;
        }
    }
}
