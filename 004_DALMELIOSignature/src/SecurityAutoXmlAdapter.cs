/*
 * Hands out one SecurityService, created along with each adapter instance, through the overridden
 * Service property.
 */
using DALMELIO.Framework;

namespace DALMELIO.Signature
{
    /// <summary>
    /// 签章演示类封装适配器
    /// </summary>
    public class SecurityAutoXmlAdapter : ISecurityAutoXmlAdapterForISecurityFile
    {
        public override ISecurity Service => _service;
        SecurityService _service = new SecurityService();
    }
}
