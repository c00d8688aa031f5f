/*
 * Works out which certificate type applies, either from the current solution's saved data or by
 * asking the user in a dialog. CAType reads the "CA类型" value from a data path chosen by whether
 * the solution is 投标. SelectCAType shows frmSelect and returns its choice, with 空 standing for a
 * cancelled dialog.
 */
using DALMELIO.Core;
using DALMELIO.Core.ViewModels;
using DALMELIO.Extension.Ixsatia;
using System.Windows.Forms;

namespace DALMELIO.Extension.Ixsatia
{
    public static class SelectCA
    {
        /// <summary>
        /// 证书类型
        /// </summary>
        public enum CA方式类型
        {
            CA锁,
            手机移动证书,
            全国共享互认CA,
            空
        }
        /// <summary>
        /// 获取证书类型
        /// </summary>
        public static CA方式类型 CAType
        {
            get
            {
                CA方式类型 ca = CA方式类型.CA锁;
                DataModel data = null;
                // With no WordDir, no data is read and the result stays CA锁.
                if (GEB7ServiceManager.SlnService.CurrentSln.WordDir != null)
                {
                    if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
                    {
                        data = new DataModel("投标基本信息/投标人基本信息");
                    }
                    else
                    {
                        data = new DataModel("基本信息/项目情况");
                    }

                    // An empty value keeps CA锁, and any other text that is not one of the two
                    // exact names also gives CA锁. For example, a stored "手机移动证书" gives 手机移动证书, but
                    // "X" gives CA锁.
                    if (!data.GetValue("CA类型").Equals(string.Empty))
                    {
                        if (data.GetValue("CA类型").ToString() == "手机移动证书")
                        {
                            ca = CA方式类型.手机移动证书;
                        }
                        else if (data.GetValue("CA类型").ToString() == "全国共享互认CA")
                        {
                            ca = CA方式类型.全国共享互认CA;
                        }
                        else
                        {
                            ca = CA方式类型.CA锁;
                        }
                    }
                }

                return ca;
            }
        }
        /// <summary>
        /// 选择证书类型
        /// </summary>
        /// <returns></returns>
        public static CA方式类型 SelectCAType()
        {
            frmSelect fm = new frmSelect();
            // Only Cancel maps to 空; any other dialog result returns the form's CAType.
            if (fm.ShowDialog() == DialogResult.Cancel)
            {
                return CA方式类型.空;
            }
            return fm.CAType;
        }
    }
}
