/*
 * Splits a service address of the form URL + "?op=" + Method and can rebuild it. FromString needs
 * exactly two non-empty parts: "svc.asmx?op=GetUser" gives URL "svc.asmx" and Method "GetUser".
 * Null, empty, "svc.asmx?op=" and three-part strings such as "a?op=b?op=c" all give null. ToString
 * joins the two parts with the separator again.
 */
using System;

namespace Mirorel.RPC
{
    public sealed class URIInfo
    {
        public const string SPLIT_STRING = "?op=";
        public string URL { get; private set; }
        public string Method { get; private set; }

        public static URIInfo FromString(string uri)
        {
            URIInfo r;
            if (string.IsNullOrEmpty(uri))
            {
                r = null;
            }
            else
            {
                string[] buf = uri.Split(new string[1] { SPLIT_STRING }, StringSplitOptions.RemoveEmptyEntries);
                if (buf.Length != 2)
                {
                    r = null;
                }
                else
                {
                    r = new URIInfo()
                    {
                        Method = buf[1],
                        URL = buf[0]
                    };
                }
            }

            return r;
        }

        public override string ToString()
        {
            string s = this.URL;
            s += SPLIT_STRING;
            s += Method;

            return s;
        }
    }
}
