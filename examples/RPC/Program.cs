/*
 * Calls the material service three ways. A by-name remote call fetches the next material number.
 * The typed MaterialClient adds a material under that number and reads one page of materials. A
 * second by-name call with count 0 is expected to fail and is caught as a RemoteException carrying
 * the server's code.
 */
using System;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Portals.Data.Sql.Material;
using Mirorel.RPC;
using Mirorel.Service.Material;

namespace Mirorel.Examples.RPC
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // a remote call by name: RPCFactory → pooled WebServiceCaller → POST .../svc/MaterialNextNo
            var next = RemoteServiceHelper.CallRemoteService<string>(
                new NameValueCollection { { "mt_id", "EX" }, { "count", "1" } }, "MaterialNextNo", o => o.ToString());
            // The converter o => o.ToString() turns the raw answer into the returned string.
            Console.WriteLine("next number: " + next);

            // a service client
            Console.WriteLine("added: " + MaterialClient.Add(new mate { mate_no = next, mt_id = "EX", state = "new" }));
            var page = MaterialClient.Get(new mateCondition { PageIndex = 1, PageSize = 5 });
            Console.WriteLine("materials stored: " + page.totalCount);

            // a failure answered with a non-zero code
            try
            {
                // The result is discarded; only the exception path is of interest here.
                RemoteServiceHelper.CallRemoteService<string>(new NameValueCollection { { "mt_id", "EX" }, { "count", "0" } }, "MaterialNextNo", o => o.ToString());
            }
            catch (RemoteException ex)
            {
                Console.WriteLine("remote error " + ex.Code + ": " + ex.Message);
            }
        }
    }
}
