/*
 * Picks an encryption backend by CA code and creates it through its parameterless constructor.
 */
using System;
using System.Linq;
using Garronix.Ca.SignUserControl.Model;

namespace Garronix.Ca.SignUserControl
{
    public class PdfEncryptUserConrol
    {
        public IEncryptService encryptService;
        private Type encryptType;
        public PdfEncryptUserConrol(string caCode)
        {
            // The name match ignores case, so "Bjca" or "BJCA" finds BjcaEncryptService.
            // SingleOrDefault throws on two matches, and no match leaves null, on which
            // CreateInstance throws.
            this.encryptType = AppDomain.CurrentDomain.GetAssemblies()
                 .SelectMany(a => a.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IEncryptService))))
                 .SingleOrDefault(x => x.Name.ToLower() == (caCode + "EncryptService").ToLower());
            this.encryptService = (IEncryptService)Activator.CreateInstance(encryptType);
        }

    }
}
