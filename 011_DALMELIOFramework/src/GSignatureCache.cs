/*
 * Process-wide registry of open SignaturePdf controls, keyed by the MD5 hash of each file path as
 * SignaturePdf.OpenFile stores them. SaveAll and CloseAll visit every entry and log a failing
 * entry's exception instead of stopping, so the rest are still saved or closed; neither removes
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace DALMELIO.Framework
{
    public class GSignatureCache
    {
        public static Dictionary<string,SignaturePdf> Files { get; set; } = new Dictionary<string, SignaturePdf>();

        public static void SaveAll()
        {
            foreach (var key in Files.Keys)
            {
                try
                {
                    Files[key].Save();

                }
                catch (Exception ex)
                {
                    ServiceManager.LoggerFacade.Error(ex);

                }
            }
        }
        public static void CloseAll()
        {
            foreach (var key in Files.Keys)
            {
                try
                {
                    Files[key].Close();

                }
                catch (Exception ex)
                {
                    ServiceManager.LoggerFacade.Error(ex);

                }
            }
        }
    }
}
