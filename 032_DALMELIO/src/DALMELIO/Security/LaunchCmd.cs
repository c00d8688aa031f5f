/*
 * When run, installs a new SecurityProvider as SecurityHelper's provider through
 * SecurityHelper.SetProvider.
 */
using DALMELIO.Core.Command;
using DALMELIO.Core.Security;
using DALMELIO.Core.Util;
using DALMELIO.Security.Command;

namespace DALMELIO.Security
{
    public class LaunchCmd : CommonCommand
    {
        public override void Run()
        {
			SecurityHelper.SetProvider(new SecurityProvider()); 
        }
    }
}
