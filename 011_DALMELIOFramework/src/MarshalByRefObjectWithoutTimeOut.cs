/*
 * Returning null from InitializeLifetimeService gives remoted instances an infinite lease, so
 * their proxies never expire.
 */
using System;
using System.Security.Permissions;

namespace DALMELIO.Framework
{
    public class MarshalByRefObjectWithoutTimeOut : MarshalByRefObject
    {
        [System.Security.SecurityCritical]
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
