/*
 * Holds resources under string keys and disposes the disposable ones together when the pool is
 * disposed.
 */
using System;
using System.Collections.Generic;

namespace DALMELIO.Framework.Reports2
{

    public class DBPool : IDisposable
    {
        private Dictionary<string, object> resouce = new Dictionary<string, object>();

        private bool disposed = false;
         

        /// <summary>
        /// The first value for a key wins. A later add with the same key is ignored rather than
        /// replacing it, and the pool never disposes that ignored object.
        /// </summary>
        public void add(string key, object res)
        {
            if (resouce.ContainsKey(key) == false)
            {
                resouce.Add(key, res);
            }
        }
        /// <summary>
        /// Returns null both for an unknown key and for a key stored with a null value.
        /// </summary>
        public Object get(string key)
        {
            if (resouce.ContainsKey(key)) { return resouce[key]; }
            return null;
        }

        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Values that are not IDisposable are simply dropped. Clearing afterwards leaves the
        /// dictionary empty, so a second Dispose disposes nothing again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
             
            foreach (string key in resouce.Keys)
            {
                object value = resouce[key];
                if ((value is IDisposable))
                {
                    IDisposable dsp = (IDisposable)value;

                    dsp.Dispose();
                }
            }
            resouce.Clear();
             
        }
     
        ~DBPool()
        {
            if (disposed == false)
                Dispose();
        }
    }

    
}
