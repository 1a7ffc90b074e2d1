/*
 * Holds named integer counters behind a lock. A lazily created shared Instance exists alongside
 * separate instances, such as the one a Listener is given. Names must be added before Increase,
 * which throws for an unknown name, whereas Decrease and Get return 0 for one.
 */
using System;
using System.Collections.Generic;

namespace Mirorel.Net
{
    public class Statistics
    {
        private Dictionary<string, int> innerContainer;
        private object innerSyncroot;

        public Statistics()
        {
            this.innerSyncroot = new object();
            this.innerContainer = new Dictionary<string, int>();
        }

        private static object syncroot = new object();
        private static Statistics instance = null;

        /// <summary>
        /// Created once, on first access, under the static lock.
        /// </summary>
        public static Statistics Instance
        {
            get
            {
                lock (syncroot)
                {
                    if (instance == null) { instance = new Statistics(); }
                }

                return instance;
            }
        }

        public bool Exists(string name)
        {
            lock (this.innerSyncroot)
            {
                return this.innerContainer.ContainsKey(name);
            }
        }

        public void Add(string name, int value)
        {
            lock (this.innerSyncroot)
            {
                // Adding an existing name keeps its current value.
                if (this.innerContainer.ContainsKey(name)) { return; }

                this.innerContainer.Add(name, value);
            }
        }

        public void Remove(string name)
        {
            lock (this.innerSyncroot)
            {
                if (!this.innerContainer.ContainsKey(name)) { return; }

                this.innerContainer.Remove(name);
            }
        }


        /// <summary>
        /// Adds value and returns the new total: a counter at 3 increased by 1 returns 4.
        /// </summary>
        public int Increase(string name, int value = 1)
        {
            lock (this.innerSyncroot)
            {
                if (!this.innerContainer.ContainsKey(name)) { throw new Exception("name not exists."); }

                this.innerContainer[name] += value;

                return this.innerContainer[name];
            }
        }

        /// <summary>
        /// No floor is applied: a counter at 0 decreased by 1 returns -1.
        /// </summary>
        public int Decrease(string name, int value = 1)
        {
            lock (this.innerSyncroot)
            {
                if (!this.innerContainer.ContainsKey(name)) { return 0; }

                this.innerContainer[name] -= value;

                return this.innerContainer[name];
            }
        }

        public int Get(string name)
        {
            lock (this.innerSyncroot)
            {
                if (!this.innerContainer.ContainsKey(name)) { return 0; }

                return this.innerContainer[name];
            }
        }
    }
}
