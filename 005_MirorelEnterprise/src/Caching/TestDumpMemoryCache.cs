/*
 * String-typed DefaultDumpMemoryCache that passes its size and dump time span straight to the base
 * constructor.
 */
using Mirorel.Enterprise.Caching;
using Mirorel.Enterprise.Logging;

namespace Mirorel.Enterprise.Caching
{
    public class TestDumpMemoryCache : DefaultDumpMemoryCache<string>
    {
        public TestDumpMemoryCache(int size, long dumpTimeSpan) : base(size, dumpTimeSpan)
        {
        }
    }
}
