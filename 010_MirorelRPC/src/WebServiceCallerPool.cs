/*
 * Pool of WebServiceCaller objects. Each new caller is built on the pool's shared ConfigSection,
 * while capacity and style are handled by the base pool.
 */
using System.ServiceModel;
using Mirorel.Enterprise.Caching;

namespace Mirorel.RPC
{
    public class WebServiceCallerPool : RPCallerPool<WebServiceCaller>
    {
        public WebServiceCallerPool(ServiceConfigSection config, int capacity, PoolStyle style) : base(config, capacity, style) { }

        protected override WebServiceCaller NewObject()
        {
            return new WebServiceCaller(this.ConfigSection);
        }
    }
}
