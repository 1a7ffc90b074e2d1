/*
 * Holds a tree of named values read from JSON whose nodes have the shape {"name": ..., "value":
 * ...}. A value is a scalar, a nested node, an array of nodes or an array of scalars.
 * BuildFromJson turns such text into Property objects through ParseProperty and ParseArray.
 * GetValue walks a dotted path down the tree, and Override merges a parent tree into a child tree
 * by matching names. ToBsonDocument and the BsonDocument builders hand JSON text to
 * BsonDocument.Parse, while ParseBsonDocument and ParseBsonArray map the same node shape onto BSON
 * values.
 */
using MongoDB.Bson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Portals
{
    [Obsolete]
    public class Property
    {

        /// <summary>
        /// Key used for path matching in GetValue and for pairing nodes in Override.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Holds a scalar, a Property, a Property[] or an array of scalars such as int[] or
        /// string[]. GetValue and Override descend only into Property and Property[].
        /// </summary>
        public object value { get; set; }

        /// <summary>
        /// 根据路径获取属性值
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="propertyPath">路径(以this.开始，如果属性是数组，使用[]包含索引位置)</param>
        /// <param name="defaultValule">如果属性为空，返回默认值</param>
        /// <returns></returns>
        public T GetValue<T>(string propertyPath, T defaultValule)
        {
            //根(节点)
            if (string.IsNullOrEmpty(propertyPath) || propertyPath == "this")
            {
                // A null or empty path, or "this" alone, returns the root value cast to T, or the
                // default when the root value is null.
                return value == null ? defaultValule : (T)value;
            }

            // Example: on a root named "cfg", the path "this.db.port" becomes ["cfg","db","port"].
            // The first segment then matches the root's own name, so the walk starts at this node.
            string[] valuePath = propertyPath.Split('.');
            // Passed to DoGetValue by reference; it counts how many path segments have been
            // matched so far.
            int cursor = 0;
            if (valuePath[0] != "this")
            {
                throw new InvalidOperationException("the path must be started with 'this' keyword.");
            }
            valuePath[0] = name;

            return DoGetValue<T>(this, valuePath, defaultValule, ref cursor);

        }

        /// <summary>
        /// Matches path[cursor] against currentProperty.name, then steps down. In a Property[] it
        /// picks the first child with the next segment's name; in a single Property it recurses and
        /// lets that node's own name be checked. Tracing ["cfg","db","port"]: cfg matches, so
        /// cursor is 1; child db is found and matched, so cursor is 2; child port matches, so
        /// cursor is 3, which equals the length, and port's value is returned. A missing child, a
        /// name mismatch, or a scalar reached before the path ends gives the default.
        /// </summary>
        private T DoGetValue<T>(Property currentProperty, string[] path, T defaultValue, ref int cursor)
        {

            if (currentProperty.name == path[cursor])
            {
                cursor++;
                if (path.Length == cursor)
                {
                    // The cast is unchecked against T, so a stored value of another type throws
                    // InvalidCastException instead of returning the default. A null value gives the
                    // default.
                    return currentProperty.value == null ? defaultValue : (T)currentProperty.value;
                }

                if (currentProperty.value is Property[] || currentProperty.value is Property)
                {
                    if (currentProperty.value is Property[])
                    {
                        Property[] plist = currentProperty.value as Property[];

                        Property targetProperty = null;
                        foreach (Property prop in plist)
                        {
                            // Names are compared with ordinary string equality, so the match is
                            // case-sensitive and a duplicate name resolves to the earliest child.
                            if (prop.name == path[cursor])
                            {
                                targetProperty = prop;
                                break;
                            }
                        }
                        if (targetProperty == null)
                        {
                            return defaultValue;
                        }

                        return DoGetValue<T>(targetProperty, path, defaultValue, ref cursor);
                    }

                    return DoGetValue<T>(currentProperty.value as Property, path, defaultValue, ref cursor);

                }

                return defaultValue;
            }

            return defaultValue;
        }

        public virtual BsonDocument ToBsonDocument()
        {
            // Goes through JSON text: HelperRoutines serializes this object and BsonDocument.Parse
            // reads the text back, so the fields follow that serializer's output.
            string json = HelperRoutines.SerializeToJSONEx(this, true, false);
            return BuildBsonDocumentFromJson(json);
        }

        /// <summary>
        /// 属性重载
        /// </summary>
        /// <param name="property">子级属性(子级的同名属性将覆盖父级属性，父级不存在的属性，子级属性补充至父级)</param>
        /// <param name="forceOverride">强制覆长(父级与子级同名属性类型不一致时，是否强制覆盖)</param>
        /// <returns>新属性合集(子级)</returns>
        public Property Override(Property property, bool forceOverride)
        {
            // The child takes the parent's name first because DoOverride merges only nodes whose
            // names are equal; without this step, differing root names would leave the child
            // untouched. The child is changed in place and returned, and the nodes added from the
            // parent are the parent's own objects, not copies.
            property.name = this.name;
            DoOverride(this, property, forceOverride);
            return property;
        }

        /// <summary>
        /// Merges prop1, the parent, into prop2, the child. For two Property[] values, each parent
        /// entry is matched by name: an unmatched entry is appended to the child array, and a
        /// matched pair is merged recursively. Example: parent [a:1, b:2] and child [b:3] give
        /// child [b:3, a:1]; b stays 3 because both of its values are scalars.
        /// </summary>
        private void DoOverride(Property prop1, Property prop2, bool forceOverride)
        {
            if (prop1.name == prop2.name)
            {
                if (prop1.value is Property[])
                {
                    Property[] p1 = prop1.value as Property[];
                    if (prop2.value is Property[])
                    {
                        Property[] p2 = prop2.value as Property[];
                        foreach (Property subp1 in p1)
                        {
                            Property subp2 = null;
                            foreach (Property temp in p2)
                            {
                                if (temp.name == subp1.name)
                                {
                                    subp2 = temp;
                                    break;
                                }
                            }

                            if (subp2 == null)
                            {
                                //不存在add
                                var list = new List<Property>(p2);
                                list.Add(subp1);
                                // p2 is reassigned as well, so later parent entries in this loop
                                // are matched against the grown array, including the entries just
                                // appended.
                                prop2.value = p2 = list.ToArray();
                            }
                            else
                            {
                                DoOverride(subp1, subp2, forceOverride);
                            }
                        }
                        return;
                    }

                    // When the parent holds an array and the child holds a value of another kind,
                    // the parent's array is assigned by reference only when forced; otherwise the
                    // child keeps its own value.
                    if (forceOverride)
                    {
                        prop2.value = prop1.value;
                    }
                }
                else if (prop1.value is Property)
                {
                    if (prop2.value is Property)
                    {
                        // Two nested single nodes are merged only if their own names are equal;
                        // otherwise neither changes.
                        DoOverride(prop1.value as Property, prop2.value as Property, forceOverride);
                        return;
                    }

                    if (forceOverride)
                    {
                        prop2.value = prop1.value;
                    }
                }
                else if (forceOverride && (prop2.value is Property[] || prop2.value is Property))
                {
                    // A scalar parent value keeps the child's own scalar (the child overrides, as
                    // the summary says); only a child of another type is replaced when forced.
                    prop2.value = prop1.value;
                }

            }

        }

        public static Property BuildFromJson(string json)
        {
            // The text must be a JSON object with name and value members at the top level, and its
            // nested objects must follow the same shape.
            return ParseProperty(JsonConvert.DeserializeObject(json) as JToken);
        }

        public static Property BuildFromJsonFile(string path)
        {
            return BuildFromJson(File.ReadAllText(path, Encoding.UTF8));
        }

        public static BsonDocument BuildBsonDocumentFromJson(string json)
        {
            // BsonDocument.Parse reads the text as an ordinary JSON document; the name/value node
            // shape is not applied here.
            return BsonDocument.Parse(json);
        }

        public static BsonDocument BuildBsonDocumentFromJsonFile(string path)
        {
            return BuildBsonDocumentFromJson(File.ReadAllText(path, Encoding.UTF8));
        }

        private static Property ParseProperty(JToken jToken)
        {
            if (jToken == null)
            {
                return null;
            }

            Property property = new Property();
            property.name = jToken.Value<string>("name");


            // Every node needs a value member, because its token Type is read straight away.
            JToken valToken = jToken["value"];


            switch (valToken.Type)
            {
                //数组
                case JTokenType.Array:
                    property.value = ParseArray(valToken);
                    break;

                //对象
                case JTokenType.Object:
                    property.value = ParseProperty(valToken);
                    break;

                //string
                case JTokenType.String:
                    property.value = valToken.Value<string>();
                    break;

                //int
                case JTokenType.Integer:
                    // Integers are read as int; one outside the int range is read as long.
                    long number = valToken.Value<long>();
                    property.value = number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
                    break;

                //null
                case JTokenType.Null:
                    property.value = null;
                    break;

                //Boolean
                case JTokenType.Boolean:
                    property.value = valToken.Value<bool>();
                    break;

                //Date
                case JTokenType.Date:
                    // Json.NET turns date-like strings into Date tokens by default, so such text
                    // is stored as DateTime rather than string.
                    property.value = valToken.Value<DateTime>();
                    break;


                case JTokenType.Float:
                    // Decimals are narrowed to float, so 0.1 is stored as the float nearest to it,
                    // which is about 0.100000001 when widened back to double.
                    property.value = valToken.Value<float>();
                    break;

                // Other token kinds leave the value null.
                default:
                    property.value = null;
                    break;
            }

            return property;
        }



        /// <summary>
        /// The element type is taken from the first item only, and every item is read as that type.
        /// Mixed arrays throw or convert, and an empty array gives null.
        /// </summary>
        private static object ParseArray(JToken valToken)
        {
            int index = 0;
            JArray array = valToken as JArray;
            JTokenType firstType = array.Count == 0 ? JTokenType.None : array[0].Type;


            switch (firstType)
            {
                case JTokenType.Object:
                    // Each element goes through ParseProperty, so it must itself be a name/value
                    // node.
                    Property[] pl = new Property[array.Count];

                    foreach (JToken token in array)
                    {
                        pl[index++] = ParseProperty(token);
                    }
                    return pl;

                case JTokenType.String:
                    string[] sl = new string[array.Count];

                    foreach (JToken token in array)
                    {
                        sl[index++] = token.Value<string>();
                    }
                    return sl;


                case JTokenType.Integer:
                    // Items are read as int, or all as long when one is outside the int range.
                    long[] ll = array.Select(t => t.Value<long>()).ToArray();
                    if (ll.Any(n => n < int.MinValue || n > int.MaxValue))
                        return ll;
                    int[] il = new int[array.Count];

                    foreach (JToken token in array)
                    {
                        il[index++] = token.Value<int>();
                    }
                    return il;


                // An array whose first item is null gives null as a whole, whatever the later
                // items are.
                case JTokenType.Null:
                    object[] nl = new object[array.Count];

                    foreach (JToken token in array)
                    {
                        nl[index++] = null;
                    }

                    return null;


                case JTokenType.Boolean:
                    bool[] bl = new bool[array.Count];

                    foreach (JToken token in array)
                    {
                        bl[index++] = token.Value<bool>();
                    }
                    return bl;


                case JTokenType.Date:
                    DateTime[] dtl = new DateTime[array.Count];

                    foreach (JToken token in array)
                    {
                        dtl[index++] = token.Value<DateTime>();
                    }
                    return dtl;


                case JTokenType.Float:
                    float[] fl = new float[array.Count];

                    foreach (JToken token in array)
                    {
                        fl[index++] = token.Value<float>();
                    }

                    return fl;


                default:
                    return null;
            }
        }



        /// <summary>
        /// Maps one name/value node onto a one-field BsonDocument keyed by the node's name. Nested
        /// values are handled by recursing into ParseBsonArray and into this method itself.
        /// </summary>
        private static BsonDocument ParseBsonDocument(JToken jToken)
        {
            if (jToken == null)
            {
                return null;
            }

            BsonDocument d = new BsonDocument();
            string name = jToken.Value<string>("name");


            JToken valToken = jToken["value"];


            switch (valToken.Type)
            {
                //数组
                case JTokenType.Array:
                    d.Add(name, ParseBsonArray(valToken));
                    break;

                //对象
                case JTokenType.Object:
                    d.Add(name, ParseBsonDocument(valToken));
                    break;


                //string
                case JTokenType.String:
                    d.Add(name, valToken.Value<string>());
                    break;

                //int
                case JTokenType.Integer:
                    // Unlike ParseProperty, there is no long fallback here, so an integer outside
                    // the int range fails the int conversion.
                    d.Add(name, valToken.Value<int>());
                    break;

                //null
                case JTokenType.Null:
                    d.Add(name, BsonNull.Value);
                    break;

                //Boolean
                case JTokenType.Boolean:
                    d.Add(name, valToken.Value<bool>());
                    break;

                //Date
                case JTokenType.Date:
                    d.Add(name, valToken.Value<DateTime>());
                    break;

                //float
                case JTokenType.Float:
                    // Values pass through float before becoming a BSON double, so 0.1 is stored as
                    // 0.10000000149011612 rather than 0.1.
                    d.Add(name, (double)valToken.Value<float>());
                    break;

                default:
                    // Unhandled token kinds are stored as BSON null under the node's name rather
                    // than dropped.
                    d.Add(name, BsonNull.Value);
                    break;
            }

            return d;

        }


        private static BsonArray ParseBsonArray(JToken valToken)
        {
            JArray array = valToken as JArray;
            BsonArray bsonArray = new BsonArray(array.Count);
            // As in ParseArray, the first element decides the type; an empty array stays empty.
            if (array.Count == 0) return bsonArray;
            JTokenType firstType = array[0].Type;



            switch (firstType)
            {
                //Object
                case JTokenType.Object:
                    foreach (JToken token in array)
                    {
                        // Object elements become one-field documents through ParseBsonDocument.
                        bsonArray.Add(ParseBsonDocument(token));
                    }
                    return bsonArray;


                //string
                case JTokenType.String:
                    foreach (JToken token in array)
                    {
                        bsonArray.Add(token.Value<string>());
                    }
                    return bsonArray;


                //int
                case JTokenType.Integer:
                    foreach (JToken token in array)
                    {
                        bsonArray.Add(token.Value<int>());
                    }
                    return bsonArray;


                //null
                case JTokenType.Null:
                    // An array led by null gives null, not an array of nulls.
                    foreach (JToken token in array)
                    {
                        bsonArray.Add(BsonNull.Value);
                    }
                    return null;


                //Boolean
                case JTokenType.Boolean:
                    foreach (JToken token in array)
                    {
                        bsonArray.Add(token.Value<bool>());
                    }
                    return bsonArray;


                //DateTime
                case JTokenType.Date:
                    foreach (JToken token in array)
                    {
                        bsonArray.Add(token.Value<DateTime>());
                    }
                    return bsonArray;


                //float
                case JTokenType.Float:
                    foreach (JToken token in array)
                    {
                        bsonArray.Add((double)token.Value<float>());
                    }
                    return bsonArray;


                default:
                    return null;
            }
        }


    }
}
