/*
 * Guards a fixed number of numbered resources with lock-free flags: each slot holds 0 when free
 * and 1 when taken. A subclass gives the count through RegisterResources. Callers can try once,
 * wait in 20 ms sleeps until the slot is free, or run an action only when the slot can be taken at
 * once. Exit always writes 0, without checking who entered.
 */
using System.Threading;
using System;

namespace Mirorel.Enterprise
{
    /// <summary>
    /// 资源保护者(抽象类)
    /// </summary>
    public abstract class ResourceProtector
    {
        private int[] innerResources;

        /// <summary>
        /// 资源注册
        /// </summary>
        ///<remarks>资源注册传入资源数量
        /// </remarks>
        /// <returns></returns>
        protected abstract int RegisterResources();

        /// <summary>
        /// 构造
        /// </summary>
        protected ResourceProtector()
        {
            // RegisterResources is called from the base constructor, so it runs before the derived
            // constructor body and cannot depend on fields that body sets.
            innerResources = new int[this.RegisterResources()];
            for (int i = 0; i < innerResources.Length; i++)
            {
                innerResources[i] = 0;
            }
        }

        protected bool TryEnterResource(int index)
        {
            // Exchange writes 1 and returns the previous value, so only the caller that saw 0 owns
            // the slot. An index outside 0 to count-1 throws IndexOutOfRangeException.
            return Interlocked.Exchange(ref innerResources[index], 1) == 0;
        }

        protected void EnterResource(int index)
        {
            while (!this.TryEnterResource(index))
                Thread.Sleep(20);
        }

        protected void ExitResource(int index)
        {
            Interlocked.Exchange(ref innerResources[index], 0);
        }

        protected bool ProtectedDo(int index, Action action)
        {
            // A busy slot returns false without running the action. Otherwise the slot is released
            // after DoActionSecurity returns.
            if (this.TryEnterResource(index))
            {
                HelperRoutines.DoActionSecurity(action,null);
                this.ExitResource(index);
                return true;
            }
            return false;
        }
    }//class ResourceProtector
}
