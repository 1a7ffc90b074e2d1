/*
 * Resolves a host name to its addresses as strings through the .NET DNS resolver, returning null
 * when none come back.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Mirorel.Net
{
    public class DomainHelper
    {
        public static string[] LookIP(string domain)
        {
            // End is called right after Begin, so this blocks like a synchronous lookup.
            IAsyncResult result = Dns.BeginGetHostAddresses(domain, null, domain);
            IPAddress[] addresses = Dns.EndGetHostAddresses(result);

            if (addresses == null || addresses.Length == 0)
                return null;
            List<string> addrList = new List<string>();
            for (int i = 0; i < addresses.Length; i++)
            {
                addrList.Add(addresses[i].ToString());
            }

            return addrList.ToArray();
        }
    }
}
