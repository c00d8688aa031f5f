using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using DALMELIO.Extension.Ixsatia.WorkPad;
using System.Windows.Controls;

using DALMELIO.Core.Commanding;
using DALMELIO.Security.Util;
using DALMELIO.Core;
using DALMELIO.Core.ViewModels;
using DALMELIO.Extension.Ixsatia.Plugin.Util;
using System.Xml;
using DALMELIO.Core.Util;
using DALMELIO.Core.Controls.MessageBox;

namespace DALMELIO.Extension.Ixsatia
{
    /// <summary>
    /// Builds the named command table for this extension. Each entry pairs an action with an
    /// enabled check.
    /// </summary>
    public class Commands
    {

        #region 定义结果码
        /// <summary>
        /// Result codes with their numeric values. The commands below compare the service's code as
        /// a string, not through this enum.
        /// </summary>
        public enum Code_Result
        {
            服务器内部错误 = 101,
            访问密钥错误 = 102,
            操作成功 = 200,
            必填项填写不完整 = 801,
            其他错误 = 802,
            不在上述错误代码范围内 = 999
        }
        #endregion
       public Dictionary<string, ICommand> dict = new Dictionary<string, ICommand>();
        /// <summary>
        /// Returns null for an unknown name instead of throwing.
        /// </summary>
        public ICommand GetCommand(string name)
        {
            if (dict.ContainsKey(name))
            {
                return dict[name];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a name that is already registered, so every name must be
        /// unique.
        /// </summary>
        public void AddCommand(string name, ICommand command)
        {
            dict.Add(name, command);
        }
        /// <summary>
        /// All commands are registered once, when this object is created.
        /// </summary>
        public Commands()
        {
            //投标阶段----切换标段
            AddCommand("切换标段", new RelayCommand(
                                                  sender =>
                                                  {
                                                      // The current pad is passed into the new pad before
                                                      // it replaces the active one.
                                                      UserControl uc = new SelectedBid(GEB7ServiceManager.WorkBenchService.ActiveWorkbenchPad);
                                                      GEB7ServiceManager.WorkBenchService.ActiveWorkbenchPad = uc;
                                                  }
                                                 ,
                                                 () =>
                                                 {
                                                     // Section switching is enabled only when the "是否多标段"
                                                     // setting converts to true.
                                                     return new DataModel("设置").GetValue("是否多标段").ToSafeBoolean();
                                                 })
                   );

            AddCommand("获取报建信息", new RelayCommand(
                                                 sender =>
                                                 {
                                                     try
                                                     {
                                                         // The solution is saved before any prompt or network
                                                         // call, so it is persisted even when the fetch later
                                                         // fails.
                                                         GEB7ServiceManager.SlnService.SaveSln();
                                                         if (new DataModel("获取报建信息") == null)
                                                         {
                                                             MessageInfo.Warning("没有配置报建信息接口内容，请检查!");
                                                             return;
                                                         }
                                                         // When the registration pad is already the active
                                                         // pad, nothing happens: no new call is made and the
                                                         // cache is left as it is.
                                                         if (!(GEB7ServiceManager.WorkBenchService.ActiveWorkbenchPad is InterfaceParas))
                                                         {
                                                             // The old "InterfaceParas" entry is removed before
                                                             // the new one is added at the end. Without this,
                                                             // Cache.Add would throw on the duplicate key.
                                                             if (GEB7ServiceManager.WorkBenchService.Cache.ContainsKey("InterfaceParas"))
                                                             {
                                                                 GEB7ServiceManager.WorkBenchService.Cache["InterfaceParas"] = null;
                                                                 GEB7ServiceManager.WorkBenchService.Cache.Remove("InterfaceParas");
                                                             }
                                                             //获取登陆云锁信息
                                                             string CAInfo = String.Empty;
                                                             string URL = String.Empty;
                                                             string ClassName = String.Empty;

                                                             DataModel baseData = null;
                                                             // Bid projects keep the CA type under the bidder's
                                                             // basic information; every other solution type keeps
                                                             // it under the project overview.
                                                             if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
                                                             {
                                                                 baseData = new DataModel("投标基本信息/投标人基本信息");
                                                             }
                                                             else
                                                             {
                                                                 baseData = new DataModel("基本信息/项目情况");
                                                             }
                                                             // An empty CA type stops the command before any
                                                             // certificate or device is touched.
                                                             var calx = baseData.GetValue("CA类型").ToSafeString();
                                                             if (string.IsNullOrEmpty(calx))
                                                             {
                                                                 MessageInfo.ShowFailInfo("请在基本信息页面选择CA类型！");
                                                                 return;
                                                             }
                                                             string MethodParam = "";
                                                             // The three CA kinds differ in where the identity
                                                             // comes from and in the MethodParam tag that is
                                                             // sent. The mobile certificate uses the user id, the
                                                             // shared CA uses the legal code, and any other value
                                                             // falls through to the physical lock.
                                                             if (calx == "手机移动证书")
                                                             {
                                                                 MethodParam = "123";
                                                                 CAInfo = CryptoHelper_Telphone.GetUserId();
                                                                 if (string.IsNullOrEmpty(CAInfo))
                                                                 {
                                                                     DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo("请检查是否扫码正确！");
                                                                     return;
                                                                 }

                                                             }
                                                             else if (calx == "全国共享互认CA")
                                                             {
                                                                 MethodParam = "mobileCA";
                                                                 // InitCompanyInfo has to run before _legalCode is
                                                                 // read. Otherwise the field holds whatever an
                                                                 // earlier call left in it.
                                                                 CryptoHelper_GALMEVAN.InitCompanyInfo();
                                                                 CAInfo = CryptoHelper_GALMEVAN._legalCode;
                                                                 if (string.IsNullOrEmpty(CAInfo))
                                                                 {
                                                                     DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo("请检查是否扫码正确！");
                                                                     return;
                                                                 }
                                                             }
                                                             else
                                                             {
                                                                 MethodParam = "physicalCA";
                                                                 // Any CA type other than the two named ones is
                                                                 // treated as a physical CA lock.
                                                                 CAInfo = CryptoHelper.GetCertExtensionByOid();
                                                                 if (string.IsNullOrEmpty(CAInfo))
                                                                 {
                                                                     DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo("请检查是否插入正确的CA锁！");
                                                                     return;
                                                                 }
                                                             }
                                                             // The mobile-certificate branch reads the endpoint
                                                             // from the "AppValue" attribute and every other CA
                                                             // type reads "Value". The same configuration node
                                                             // therefore has to carry both attributes when both
                                                             // kinds of CA are in use.
                                                             if (calx == "手机移动证书")
                                                             {
                                                                 URL = new DataModel("获取报建信息").Node.SelectSingleNode("URL").GetSafeAttributeValue("AppValue");
                                                                 ClassName = new DataModel("获取报建信息").Node.SelectSingleNode("ClassName").GetSafeAttributeValue("AppValue");

                                                             }
                                                             else
                                                             {
                                                                 URL = new DataModel("获取报建信息").Node.SelectSingleNode("URL").GetSafeAttributeValue("Value");
                                                                 ClassName = new DataModel("获取报建信息").Node.SelectSingleNode("ClassName").GetSafeAttributeValue("Value");
                                                             }

                                                             // Methodname is always read from "Value", whatever
                                                             // the CA type. Only URL and ClassName are split by
                                                             // CA type.
                                                             string method = new DataModel("获取报建信息").Node.SelectSingleNode("Methodname").GetSafeAttributeValue("Value");
                                                             // The argument order is identity, then CA kind. It
                                                             // must match the configured method's parameters.
                                                             object[] args = { CAInfo, MethodParam };

                                                             // The service is called by URL, class name and
                                                             // method name at run time. The returned object is
                                                             // read through dynamic, so a missing "code" member
                                                             // fails at run time and lands in the catch below,
                                                             // not at compile time.
                                                             object obj = WSHelper.InvokeWebService(URL, ClassName, method, args);
                                                             dynamic dy_obj = obj;
                                                             // The code is compared as a string, so "200" has to
                                                             // come back as text. Any other value, including an
                                                             // empty one, counts as a failure.
                                                             string ret_json = dy_obj.code;
                                                             // A code other than "200" stops the command, and the
                                                             // previous pad and cache state are left as they
                                                             // were.
                                                             if (ret_json != "200")
                                                             {
                                                                 MessageInfo.ShowFailInfo($"在交易系统获取数据失败 {ret_json}");
                                                                 return;
                                                             }
                                                             // The pad is built directly from the dynamic result,
                                                             // so the fields it reads must exist on the service's
                                                             // response.
                                                             UserControl uc = new InterfaceParas(dy_obj);
                                                             GEB7ServiceManager.WorkBenchService.ActiveWorkbenchPad = uc;
                                                             // This is added after the pad is shown. If Add
                                                             // throws, the new pad still stays active, and the
                                                             // catch only reports the error.
                                                             GEB7ServiceManager.WorkBenchService.Cache.Add("InterfaceParas", uc);
                                                             // Marks the data as fetched and clears any file name
                                                             // left over from an earlier import. The import
                                                             // command sets these same two values the other way.
                                                             new DataModel("获取报建信息").SetValue("数据来源", "获取");
                                                             new DataModel("获取报建信息").SetValue("文件名称", "");
                                                         }
                                                     }
                                                     catch (Exception ex)
                                                     {
                                                         MessageInfo.ShowFailInfo("获取报建信息失败！" + ex.Message);
                                                         GEB7Logger.Error("获取报建信息失败！" + ex.Message);
                                                     }
                                                 }
                                                 ,
                                                 () =>
                                                 {
                                                     return true;
                                                 })
                    );

            AddCommand("导入进场信息", new RelayCommand(
                                                 sender =>
                                                 {
                                                     try
                                                     {
                                                         if (new DataModel("获取报建信息") == null)
                                                         {
                                                             MessageInfo.Warning("没有配置报建信息接口内容，请检查!");
                                                             return;
                                                         }
                                                         // The filter lets the user pick only files with the
                                                         // .BJXX extension.
                                                         Microsoft.Win32.OpenFileDialog openfiledialog = new Microsoft.Win32.OpenFileDialog();
                                                         string xml = "报建信息文件(";
                                                         DataModel hr = new DataModel("标书生成");
                                                         string extenstion = "*.BJXX";
                                                         xml += extenstion + ")|" + extenstion;
                                                         openfiledialog.Filter = xml;
                                                         var res = openfiledialog.ShowDialog();
                                                         if (res == true)
                                                         {
                                                             XmlDocument xmlDoc = new XmlDocument();
                                                             // A file that is not well-formed XML throws here.
                                                             // The error is reported by the catch below and the
                                                             // active pad does not change.
                                                             xmlDoc.Load(openfiledialog.FileName);
                                                             // This expects the root element to be named "报建信息".
                                                             // If it is not, the pad receives null from
                                                             // SelectSingleNode.
                                                             UserControl uc = new InterfaceParas(xmlDoc.SelectSingleNode("报建信息"));
                                                             GEB7ServiceManager.WorkBenchService.ActiveWorkbenchPad = uc;
                                                             // Here the whole cache is replaced with a new
                                                             // dictionary, where the fetch command removes a
                                                             // single key instead. Any other cached pads are
                                                             // dropped by this step.
                                                             GEB7ServiceManager.WorkBenchService.Cache = new System.Collections.Generic.SortedDictionary<string, System.Windows.Controls.UserControl>();
                                                             GEB7ServiceManager.WorkBenchService.Cache.Add("InterfaceParas", uc);
                                                             // Records where the data came from and the path of
                                                             // the imported file, so the fetch and import results
                                                             // can be told apart.
                                                             new DataModel("获取报建信息").SetValue("数据来源", "导入");
                                                             new DataModel("获取报建信息").SetValue("文件名称", openfiledialog.FileName);
                                                         }
                                                     }
                                                     catch (Exception ex)
                                                     {
                                                         MessageInfo.ShowFailInfo("导入进场信息失败！" + ex.Message);
                                                         GEB7Logger.Error("导入进场信息失败！" + ex.Message);
                                                     }

                                                 }
                                                  ,
                                                 () =>
                                                 {
                                                     return true;
                                                 })
                                     );

            AddCommand("获取项目经理", new RelayCommand(
                                                sender =>
                                                {
                                                    // The solution is saved before the call, outside the
                                                    // try. A failure while saving is therefore not
                                                    // caught by this handler.
                                                    GEB7ServiceManager.SlnService.SaveSln();
                                                    //获取登陆云锁信息
                                                    string CAInfo = String.Empty;
                                                    string URL = String.Empty;
                                                    string ClassName = String.Empty;
                                                    DataModel baseData = null;
                                                    if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
                                                    {
                                                        baseData = new DataModel("投标基本信息/投标人基本信息");
                                                    }
                                                    else
                                                    {
                                                        baseData = new DataModel("基本信息/项目情况");
                                                    }
                                                    var calx = baseData.GetValue("CA类型").ToSafeString();
                                                    if (string.IsNullOrEmpty(calx))
                                                    {
                                                        MessageInfo.ShowFailInfo("请在基本信息页面选择CA类型！");
                                                        return;
                                                    }
                                                    string MethodParam = "";
                                                    if (calx == "手机移动证书")
                                                    {
                                                        MethodParam = "123";
                                                        CAInfo = CryptoHelper_Telphone.GetUserId();
                                                        if (string.IsNullOrEmpty(CAInfo))
                                                        {
                                                            DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo("请检查是否扫码正确！");
                                                            return;
                                                        }

                                                    }
                                                    else if (calx == "全国共享互认CA")
                                                    {
                                                        MethodParam = "mobileCA";
                                                        CryptoHelper_GALMEVAN.InitCompanyInfo();
                                                        CAInfo = CryptoHelper_GALMEVAN._legalCode;
                                                        if (string.IsNullOrEmpty(CAInfo))
                                                        {
                                                            DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo("请检查是否扫码正确！");
                                                            return;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        MethodParam = "physicalCA";
                                                        CAInfo = CryptoHelper.GetCertExtensionByOid();
                                                        if (string.IsNullOrEmpty(CAInfo))
                                                        {
                                                            DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo("请检查是否插入正确的CA锁！");
                                                            return;
                                                        }
                                                    }
                                                    if (calx == "手机移动证书")
                                                    {
                                                        URL = new DataModel("获取项目经理").Node.SelectSingleNode("URL").GetSafeAttributeValue("AppValue");
                                                        ClassName = new DataModel("获取项目经理").Node.SelectSingleNode("ClassName").GetSafeAttributeValue("AppValue");

                                                    }
                                                    else
                                                    {
                                                        URL = new DataModel("获取项目经理").Node.SelectSingleNode("URL").GetSafeAttributeValue("Value");
                                                        ClassName = new DataModel("获取项目经理").Node.SelectSingleNode("ClassName").GetSafeAttributeValue("Value");
                                                    }
                                                    string method = new DataModel("获取项目经理").Node.SelectSingleNode("Methodname").GetSafeAttributeValue("Value");
                                                    // The hash input is CAInfo and MethodParam joined
                                                    // between the fixed "##" and "@@" markers, so the
                                                    // same identity and CA kind always give the same
                                                    // hash. For example, with "physicalCA" the string
                                                    // hashed is "##" + CAInfo + "physicalCA" + "@@".
                                                    // Changing the markers or the order of the parts
                                                    // changes the value sent to the service.
                                                    string password = "##" + CAInfo + MethodParam + "@@";
                                                    password = MD5Helper.CreateMD5Hash(password);
                                                    // The argument order is CAInfo, MethodParam, then
                                                    // the hash. It must match the parameter order of the
                                                    // configured web method, because the call is bound
                                                    // by position.
                                                    object[] args = { CAInfo, MethodParam, password };
                                                    try
                                                    {
                                                        object obj = WSHelper.InvokeWebService(URL, ClassName, method, args);
                                                        dynamic dy_obj = obj;
                                                        string ret_json = dy_obj.code;
                                                        // Only "200" shows the result. Any other code is
                                                        // shown to the user, and nothing is cached or
                                                        // switched.
                                                        if (ret_json == "200")
                                                        {
                                                            UserControl uc = new ProjecterInterfaceParas(dy_obj);
                                                            GEB7ServiceManager.WorkBenchService.ActiveWorkbenchPad = uc;
                                                            // The cache is cleared before the add, so this Add
                                                            // can never hit a duplicate key.
                                                            GEB7ServiceManager.WorkBenchService.Cache.Clear();
                                                            GEB7ServiceManager.WorkBenchService.Cache.Add("InterfaceParas", uc);
                                                        }
                                                        else
                                                        {
                                                            MessageInfo.ShowFailInfo($"项目经理信息获取失败 ,错误代码：{ret_json}");
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        MessageInfo.ShowFailInfo($"项目经理信息获取失败：{ex.Message}");
                                                    }
                                                }
                                                  ,
                                                 () =>
                                                 {
                                                     // The command stays enabled only while the IsGetInfo
                                                     // flag is not true.
                                                     return !new DataModel("获取项目经理").GetValueAsBoolean("IsGetInfo");
                                                 })
                                    );
            AddCommand("获取保证金信息", new RelayCommand(
                                                 sender =>
                                                 {

                                                     //目前暂行用此key来获取CA唯一标识码
                                                     string CAInfo = CryptoHelper.GetCertExtensionByOid();
                                                     // The bond lookup always uses the physical lock's
                                                     // identity, whatever CA type is selected in basic
                                                     // information.
                                                     if (string.IsNullOrEmpty(CAInfo))
                                                     {
                                                         DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo("请检查是否插入正确的CA锁！");
                                                         return;
                                                     }
                                                     // The bid section number is read only from the
                                                     // project overview, whatever the solution type.
                                                     string bidCode = new DataModel("基本信息/项目情况/标段编号").GetValueAsString("Value");
                                                     if (string.IsNullOrEmpty(bidCode))
                                                     {
                                                         DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo("请先填写正确的标段编号！");
                                                         return;
                                                     }
                                                     string URL = new DataModel("获取保证金信息").Node.SelectSingleNode("URL").GetSafeAttributeValue("Value");
                                                     string ClassName = new DataModel("获取保证金信息").Node.SelectSingleNode("ClassName").GetSafeAttributeValue("Value");
                                                     string method = new DataModel("获取保证金信息").Node.SelectSingleNode("Methodname").GetSafeAttributeValue("Value");
                                                     // Arguments are passed as identity, then bid section
                                                     // number.
                                                     object[] args = { CAInfo, bidCode };
                                                     try
                                                     {
                                                         object obj = WSHelper.InvokeWebService(URL, ClassName, method, args);
                                                         dynamic dy_obj = obj;
                                                         // The codes mean: "201" the data does not exist,
                                                         // "202" no bond is needed, "203" bond account data
                                                         // is returned, "204" the bond is not yet set up. Any
                                                         // other code shows the configured AlertInfo text.
                                                         string ret_json = dy_obj.code;

                                                         //获取失败原因（比如：项目不存在...）
                                                         if (ret_json == "201")
                                                         {
                                                             DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo("数据在交易系统不存在！");
                                                         }
                                                         else if (ret_json == "202")
                                                         {
                                                             // "/" is written into all three bond fields to show
                                                             // that no bond is required.
                                                             new DataModel("示范文本/招标/投标保证金账户名称").SetValue("Value", "/");
                                                             new DataModel("示范文本/招标/投标保证金开户银行").SetValue("Value", "/");
                                                             new DataModel("示范文本/招标/投标保证金账号").SetValue("Value", "/");
                                                             DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowSuccessInfo("不需要缴纳保证金！");
                                                         }
                                                         else if (ret_json == "203")
                                                         {
                                                             //获取保证金存入的账户名称、开户银行、账号
                                                             var accountInfoObj = dy_obj.depositAccountData;
                                                             // Account fields are copied only when
                                                             // depositAccountData is present and hasDeposit is
                                                             // exactly "Y". Any other value is treated as no bond
                                                             // required.
                                                             if (null != accountInfoObj && accountInfoObj.hasDeposit == "Y")
                                                             {
                                                                 new DataModel("示范文本/招标/投标保证金账户名称").SetValue("Value", accountInfoObj.accountName);
                                                                 new DataModel("示范文本/招标/投标保证金开户银行").SetValue("Value", accountInfoObj.bankName);
                                                                 new DataModel("示范文本/招标/投标保证金账号").SetValue("Value", accountInfoObj.accountNo);
                                                                 DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowSuccessInfo("获取保证金信息成功！");
                                                             }
                                                             else
                                                             {
                                                                 // This is the same outcome as code "202": all three
                                                                 // fields are set to "/".
                                                                 new DataModel("示范文本/招标/投标保证金账户名称").SetValue("Value", "/");
                                                                 new DataModel("示范文本/招标/投标保证金开户银行").SetValue("Value", "/");
                                                                 new DataModel("示范文本/招标/投标保证金账号").SetValue("Value", "/");
                                                                 DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowSuccessInfo("不需要缴纳保证金！");
                                                             }
                                                         }
                                                         else if (ret_json == "204")
                                                         {
                                                             // Nothing is written for this code, so existing bond
                                                             // fields keep their values.
                                                             DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo("还未完善保证金信息，需要招标代理去交易系统招标文件完善！");
                                                         }
                                                         else
                                                         {
                                                             // The failure text comes from configuration, not
                                                             // from the service response.
                                                             DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo(new DataModel("获取保证金信息").Node.SelectSingleNode("AlertInfo").GetSafeAttributeValue("Value"));
                                                         }
                                                     }
                                                     catch
                                                     {
                                                         // Every exception, including a missing "code" member
                                                         // or an unreachable service, shows the same
                                                         // configured alert.
                                                         DALMELIO.Core.Controls.MessageBox.MessageInfo.ShowFailInfo(new DataModel("获取保证金信息").Node.SelectSingleNode("AlertInfo").GetSafeAttributeValue("Value"));
                                                     }
                                                 }
                                                  ,
                                                 () =>
                                                 {
                                                     return true;
                                                 })
                                    );
        }
    }
}
