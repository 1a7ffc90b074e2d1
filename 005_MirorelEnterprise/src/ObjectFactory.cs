/*
 * Creates objects of a requested class, optionally sharing one instance per type through
 * MemoryCache.Default with a 30-minute sliding expiration. The helper first looks for a type whose
 * name drops the first character of the requested name, inside an assembly named after the
 * namespace. If no such type is found, it creates the requested type itself.
 */
using System.Runtime.Caching;
using System;

namespace Mirorel.Enterprise
{
    public class ObjectFactory
    {
        public static BusinessType CreateBusinessObject<BusinessType>(bool enableCache = true) where BusinessType : class, new()
        {
            BusinessType businessObject = default(BusinessType);
            if (enableCache)
            {
                Type type = typeof(BusinessType);
                // The cache key is the type's full name, so every cached request for one type gets
                // the same object until 30 minutes pass without access. Get and Add are separate
                // calls. Two callers that both miss each build an object, Add keeps only the first
                // one stored, and the second caller returns its own object.
                object cached = MemoryCache.Default.Get(type.FullName);
                if (cached == null)
                {
                    businessObject = ObjectFactory.CreateBusinessObjectHelper<BusinessType>();
                    CacheItemPolicy policy = new CacheItemPolicy();
                    policy.Priority = CacheItemPriority.Default;
                    policy.SlidingExpiration = new TimeSpan(0, 30, 0);
                    MemoryCache.Default.Add(type.FullName, businessObject, policy);
                }
                else businessObject = (BusinessType)cached;
                return businessObject;
            }
            else
            {
                return ObjectFactory.CreateBusinessObjectHelper<BusinessType>();
            }
        }

        private static BusinessType CreateBusinessObjectHelper<BusinessType>() where BusinessType : class, new()
        {
            Type type = typeof(BusinessType);
            // Example: for Mirorel.Enterprise.IFoo it asks for
            // "Mirorel.Enterprise.Foo,Mirorel.Enterprise". If Type.GetType returns null, IFoo is
            // created instead. The cast requires the type that was found to be a BusinessType.
            return (BusinessType)Activator.CreateInstance(Type.GetType(type.Namespace + "." + type.Name.Substring(1) + "," + type.Namespace) ?? type);
        }
    }
}
