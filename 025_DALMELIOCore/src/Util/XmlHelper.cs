/*
 * Runs a set of import checks on XML files and reports each one as a bool plus a message passed by
 * ref, and some checks also fill a DataTable of offending rows. Many public checks load a file
 * into an XmlDocument, select a start node by XPath and hand it to a recursive walker that visits
 * children by element name and stops descending at a matching node. The list-matching check
 * flattens two files into DataTables with the same columns through InitCheckData,
 * RecursionXmlNodeToTable and InitCheckData2Table. It then diffs them with CompareTable or
 * CompareTableForDeleter, using filter strings built by InitWhere. Schema validation collects its
 * messages in the static ErrString through ValidationEventCallBack. Several checks decide their
 * result from whether the ref message is empty, so callers should pass it in empty.
 */
using DALMELIO.Core;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Schema;

namespace DALMELIO.Core.Util
{
  /// <summary>
  /// Apart from ErrString, nothing is kept between calls: every method is static and opens its own
  /// XmlDocument, so checks can run in any order except where a ref message or table is carried
  /// from one to the next.
  /// </summary>
  public static class XmlHelper
  {

    /// <summary>
    /// Returns true only when both files exist and validation against the schema collected no
    /// message at all. A warning also lands in ErrString, so a document that has only warnings
    /// returns false as well. Missing files return false without touching errMsg or ErrString.
    /// </summary>
    public static bool CheckXmlValidate(string xml, string schema, ref string errMsg)
    {
      if (!System.IO.File.Exists(xml)||!System.IO.File.Exists(schema)) { return false; }
      // ErrString is static and shared with ValidationEventCallBack, so it has to be cleared
      // before validation; otherwise messages from an earlier validation would be counted here.
      ErrString = string.Empty;

      XmlReader reader = null;

      try
      {

        XmlSchemaSet schemaSet = new XmlSchemaSet();
        // A null target namespace lets the schema set take the target namespace declared inside
        // the schema file.
        schemaSet.Add(null, schema);

        XmlReaderSettings settings = new XmlReaderSettings();
        // With a handler attached, validation problems reach ValidationEventCallBack as events
        // instead of stopping the read, so the whole document is checked in one pass.
        settings.ValidationEventHandler += new ValidationEventHandler(ValidationEventCallBack);
        settings.ValidationType = ValidationType.Schema;
        settings.Schemas = schemaSet;

        // Creating the reader opens the file. The empty Read loop that follows walks the whole
        // document, so every node is validated and every event has fired before ErrString is read.
        reader = XmlReader.Create(xml, settings);
        while (reader.Read());
        // errMsg receives the collected text on both outcomes, including the warning-only case.
        errMsg = ErrString;
        if (ErrString.ToString() == string.Empty)
        {
          GEB7Logger.Debug("验证成功!");
          return true;
        }
        else
        {
          GEB7Logger.Debug("验证失败！原因可能是：" + ErrString);
          return false;
        }
      }
      catch (XmlException e)
      {
        // Malformed XML ends here. The message goes to the console, errMsg keeps its incoming
        // value, and after the reader is closed the method falls through to return false.
        // Exceptions of other types are not caught in this method.
        Console.WriteLine(e.Message);
      }
      finally
      {
        // reader is still null when loading the schema or XmlReader.Create throws, hence the check
        // before Close.
        if (reader != null)
          reader.Close();
      }
      return false;
    }


    // 进行Xml文件时的验证发生验证错误时调用的事件验证
    public static void ValidationEventCallBack(object sender, ValidationEventArgs e)
    {
      // Messages are appended, not replaced, so ErrString ends up holding every event from the run
      // in order. For example, a warning W followed by an error E gives "验证成功!警告：W" followed by
      // "Err:E".
      if (e.Severity == XmlSeverityType.Warning)
      {
        ErrString = ErrString + "验证成功!警告：" + e.Message;
      }
      else
      {
        ErrString = ErrString + "Err:" + e.Message;
      }
    }

    /// <summary>
    /// 5.2 用户录入的工程名称不一致
    /// </summary>
    /// <param name="dataPath"></param>
    /// <param name="matchDataPath"></param>
    /// <param name="ControlPriceQuantitiesPath"></param>
    /// <param name="msg"></param>
    /// <returns></returns>
    public static bool CheckProjectInfo(string dataPath, string matchDataPath, string ControlPriceQuantitiesPath, ref string msg)
    {
      // bln starts true and only a mismatching pair turns it false. msg below is written on every
      // call, with empty brackets when everything matched, so the return value is what tells
      // success.
      bool bln = true;

      XmlDocument doc = new XmlDocument();
      // ControlPriceQuantitiesPath is loaded as XML, and the part of matchDataPath before its last
      // '/' is then used as an XPath into it.
      doc.Load(ControlPriceQuantitiesPath);

      // 导入文件中的工程中的工程名称
      string[] arrayOfDataPath = dataPath.Split('/');
      string[] arrayOfMatchDataPath = matchDataPath.Split('/');
      string projectNameValueOfData = string.Empty;
      string projectNameValueOfBQ = string.Empty;
      string projectNameValueErroMsg = string.Empty;
      string projectNameValueErroMsg1 = string.Empty;
      string xPathOfDecument = string.Empty;
      //找到xml的Document
      DataModel doc2 = new DataModel(dataPath.Substring(0, dataPath.LastIndexOf('/')));
      xPathOfDecument = matchDataPath.Substring(0, matchDataPath.LastIndexOf('/'));
      XmlNode node2 = doc.SelectSingleNode(xPathOfDecument);

      // Both paths end in a segment that lists field names separated by '|'. The loop count comes
      // from the dataPath list, and the same index i is used on the matchDataPath list, which
      // therefore needs at least as many entries. Example: dataPath "A/B/名称|编码" with matchDataPath
      // "//X/Y/工程名称|工程编码" compares 名称 with 工程名称, then 编码 with 工程编码.
      for (int i = 0; i < arrayOfDataPath[arrayOfDataPath.Length - 1].Split('|').Length; i++)
      {
        // The value variables are declared outside the loop. When doc2.Node or node2 is null, the
        // value from the previous field is compared again; before the first assignment that value
        // is the empty string.
        if (doc2.Node != null)
        {
          projectNameValueOfData = doc2.GetValue(arrayOfDataPath[arrayOfDataPath.Length - 1].Split('|')[i]).ToString();
        }

        if (node2 != null)
        {
          projectNameValueOfBQ = node2.GetValue(arrayOfMatchDataPath[arrayOfMatchDataPath.Length - 1].Split('|')[i]);
        }

        // Each mismatch appends both sides, each followed by a full-width comma. The TrimEnd calls
        // below drop the last comma from each list.
        if (projectNameValueOfData != projectNameValueOfBQ)
        {
          projectNameValueErroMsg = projectNameValueErroMsg + projectNameValueOfData + "，";
          projectNameValueErroMsg1 = projectNameValueErroMsg1 + projectNameValueOfBQ + "，";
          bln = false;
        }
      }
      // The XML values are listed in the first brackets and the project values in the second, both
      // in field order.
      msg = "XML中的【" + projectNameValueErroMsg1.TrimEnd("，", StringComparison.Ordinal) + "】与本工程中【" + projectNameValueErroMsg.TrimEnd("，", StringComparison.Ordinal) + "】不一致！";
      return bln;
    }

    /// <summary>
    /// 5.4检查主要材料数量是否满足：3<=X<=200
    /// </summary>
    /// <param name="checkPath">检查节点的路径</param>
    /// <param name="checkNodeName">检查节点名称</param>
    /// <param name="checkAttribute">检查属性</param>
    /// <param name="value">属性值</param>
    /// <param name="min"></param>
    /// <param name="max"></param>
    /// <param name="msg">提示信息</param>
    /// <returns></returns>
    public static bool CheckMainQutityCount(string quantitiesPath, string checkPath, string checkNodeName, string checkAttribute, string value, int min, int max, ref string msg)
    {
      bool bln = true;

      //使用xmldocument,打开要检查的xml文件
      XmlDocument doc = new XmlDocument();
      // checkPath has to select an existing node, because x is used directly and this method
      // catches no exceptions.
      doc.Load(quantitiesPath);

      //检查正确的路径,并往下遍历
      XmlNode x = doc.SelectSingleNode(checkPath);
      int num = 0;
      // If the selected node has no children, num stays 0 and the range test below fails whenever
      // min is above 0.
      if (x.HasChildNodes)
      {
        num = num + getMainQuantityCount(x, checkNodeName, checkAttribute, value);
      }

      // The accepted range is min <= num <= max, with both ends included. With min 3 and max 200,
      // counts of 2 and 201 fail while 3 and 200 pass. msg is only written on failure.
      if (num > max || num < min)
      {
        bln = false;
        msg = "主要清单共" + num + "条，应大于" + min + "条，小于等于" + max + "条 ；";
      }
      return bln;
    }

    /// <summary>
    /// 查询主要清单数量
    /// </summary>
    /// <param name="mianQutity"></param>
    /// <param name="checkNodeName"></param>
    /// <param name="checkAttribute"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int getMainQuantityCount(XmlNode mianQutity, string checkNodeName, string checkAttribute, string value)
    {
      int num = 0;
      if (mianQutity.HasChildNodes)
      {
        foreach (XmlNode item in mianQutity.ChildNodes)
        {
          // A matching node counts once and its subtree is not searched, so a match nested inside
          // another match is not counted. Every non-matching child, text nodes included, is
          // searched recursively and adds its own count.
          if (item.Name == checkNodeName && (item.GetValue(checkAttribute) == value))
          {
            num = num + 1;
          }
          else
          {
            num = num + getMainQuantityCount(item, checkNodeName, checkAttribute, value);
          }
        }
      }
      return num;
    }

    /// <summary>
    /// 检查清单的信息是否为空
    /// </summary>
    /// <param name="checkPath">检查节点的路径</param>
    /// <param name="checkNodeName">检查节点名称</param>
    /// <param name="checkAttribute">检查属性</param>
    /// <param name="errMsg">提示信息</param>
    /// <returns></returns>
    public static bool CheckIsNullOrEmpty(string QuantitiesPath, string checkPath, string checkNodeName, string checkAttribute, ref DataTable dtOfNullOrEmptyInfo, ref string errMsg)
    {
      bool result = true;
      try
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(QuantitiesPath);

        //检查正确的路径,并往下遍历
        XmlNode x = doc.SelectSingleNode(checkPath);
        // dtOfNullOrEmptyInfo must already carry the columns the walker writes: 错误信息, 所在单位工程名称,
        // 错误类型 and one column per '|'-separated name in checkAttribute. A missing column throws,
        // and that ends in the catch below.
        if (x.HasChildNodes)
        {
          CheckMainQuantityIsNullOrEmpty(x, checkNodeName, checkAttribute, ref dtOfNullOrEmptyInfo);
        }
        // The test counts every row in the table, including rows it held before this call, so a
        // table reused from an earlier check fails here too.
        if (dtOfNullOrEmptyInfo.Rows.Count > 0)
        {
          errMsg = "清单有些信息为空。";
          result = false;
        }
        else
        {
          result = true;
        }
      }
      catch (Exception ex)
      {
        // Any failure, such as a missing file or a path that selects nothing, is logged and
        // reported with the same text as an empty field.
        GEB7Logger.Error("导入时检查清单的Empty:" + ex.Message);
        errMsg = "清单有些信息为空。";
        result = false;
      }
      return result;
    }

    /// <summary>
    /// 子菜单（共四节点）
    /// </summary>
    /// <param name="mianQutity"></param>
    /// <param name="checkNodeName"></param>
    /// <param name="checkAttribute"></param>
    public static void CheckMainQuantityIsNullOrEmpty(XmlNode mianQutity, string checkNodeName, string checkAttribute, ref DataTable dtOfNullOrEmptyInfo)
    {
      if (mianQutity.HasChildNodes)
      {
        // The list is split once per call. Each name is both an attribute to test and a column
        // name in the output row.
        string[] arr = checkAttribute.Split('|');
        foreach (XmlNode item in mianQutity.ChildNodes)
        {
          if (item.Name == checkNodeName)
          {
            // The flag stays true while every listed attribute has a value and turns false at the
            // first one that is null or empty. A false flag is what adds a row.
            bool isNullOrEmpty = true;
            foreach (var subItem in arr)
            {
              if (string.IsNullOrEmpty(item.GetValue(subItem)))
              {
                isNullOrEmpty = false;
                break;
              }
            }

            if (isNullOrEmpty == false)
            {
              DataRow dr = dtOfNullOrEmptyInfo.NewRow();
              dr["错误信息"] = "清单中信息不可为空";
              // The location is built from element names, parent first and then the current node,
              // joined with a backslash. Attribute values are not used here.
              dr["所在单位工程名称"] = mianQutity.ParentNode.Name + "\\" + mianQutity.Name;
              foreach (var subItem in arr)
              {
                // Every listed attribute is copied, empty ones included, so the row shows which
                // fields were blank.
                dr[subItem] = item.GetValue(subItem);
              }
              dr["错误类型"] = "严重";

              dtOfNullOrEmptyInfo.Rows.Add(dr);
            }
          }
          else
          {
            // Only non-matching children are searched further; the children of a matching node are
            // not checked.
            CheckMainQuantityIsNullOrEmpty(item, checkNodeName, checkAttribute, ref dtOfNullOrEmptyInfo);
          }
        }
      }
    }

    /// <summary>
    /// 检查清单是否与标准库的格式匹配
    /// </summary>
    /// <param name="tenderItmePath">项目信息文件</param>
    /// <param name="ControlPriceItemPath">清单文件</param>
    /// <param name="CheckPath">检查根节点名称 ：//LBItem</param>
    /// <param name="CheckNodeName">检查节点名称：清单项</param>
    /// <param name="CheckBlock">验证节点所在的块级单位节点名称：清单，多个清单则分号分割。 </param>
    /// <param name="CheckBlockPrimaryKey">验证节点所在的块级单位节点名称中的属性：项目编码，多个则分号分割。</param>
    /// <param name="checkAttribute">检查属性</param>
    /// <param name="CheckType">验证类型(All、Adder、Deleter)</param>
    /// <param name="ExtraCondition">额外的条件，此处为对应的额外节点</param>
    /// <param name="dtOfIsMatchBQItemInfo">错误信息记载表</param>
    /// <param name="errMsg">错误信息</param>
    /// <returns></returns>
    public static bool CheckFiveUnifiedIsMatchItem(string tenderItmePath, string ControlPriceItemPath, string CheckPath, string CheckNodeName, string CheckBlock, string CheckBlockPrimaryKey, string CheckNodePrimaryKey, string checkAttribute, string CheckType, string ExtraCondition, ref DataTable dtOfIsMatchBQItemInfo, ref string errMsg)
    {
      bool result = true;

      try
      {
        #region 表结构

        // The table gets, in order: 错误信息, 所属清单, 单项工程名称, the block key column, one column per
        // ','-separated node key, one per '|'-separated check attribute, and then 错误类型. Key and
        // attribute names that are empty or already present are skipped, so a name used in both
        // lists gives one column. With an empty checkAttribute no columns are made; the first row
        // write in InitCheckData2Table then throws and ends in the catch below with a null table.
        DataTable dtOfUnifiedItemOfDB = new DataTable("NullOrEmpty");
        if (string.IsNullOrEmpty(checkAttribute) == false)
        {
          string[] arr = checkAttribute.Split('|');

          dtOfUnifiedItemOfDB.Columns.Clear();
          DataColumn dc = null;
          dc = new DataColumn("错误信息", System.Type.GetType("System.String"));
          dtOfUnifiedItemOfDB.Columns.Add(dc);
          dc = new DataColumn("所属清单", System.Type.GetType("System.String"));
          dtOfUnifiedItemOfDB.Columns.Add(dc);
          dc = new DataColumn("单项工程名称", System.Type.GetType("System.String"));
          dtOfUnifiedItemOfDB.Columns.Add(dc);

          dc = null;
          new DataColumn(CheckBlockPrimaryKey, System.Type.GetType("System.String"));
          // The block key column is added by name without a duplicate test. Because it comes
          // before the variable columns, the Contains tests below skip any key or attribute with
          // the same name.
          dtOfUnifiedItemOfDB.Columns.Add(CheckBlockPrimaryKey);
          string[] arrCheckNodePrimaryKey = CheckNodePrimaryKey.Split(',');
          for (int i = 0; i < arrCheckNodePrimaryKey.Length; i++)
          {
            dc = new DataColumn(arrCheckNodePrimaryKey[i], System.Type.GetType("System.String"));
            if (!dtOfUnifiedItemOfDB.Columns.Contains(arrCheckNodePrimaryKey[i]) && !string.IsNullOrEmpty(arrCheckNodePrimaryKey[i]))
            {
              dtOfUnifiedItemOfDB.Columns.Add(dc);
            }
          }

          for (int i = 0; i < arr.Length; i++)
          {
            dc = new DataColumn(arr[i], System.Type.GetType("System.String"));
            if (!dtOfUnifiedItemOfDB.Columns.Contains(arr[i]) && !string.IsNullOrEmpty(arr[i]))
            {
              dtOfUnifiedItemOfDB.Columns.Add(dc);
            }
          }

          dc = new DataColumn("错误类型", System.Type.GetType("System.String"));
          dtOfUnifiedItemOfDB.Columns.Add(dc);
        }

        #endregion 表结构

        //初始化CheckPath下所有值到dtOfUnifiedItemOfDB
        InitCheckData(tenderItmePath, CheckPath, CheckNodeName, CheckBlock, CheckBlockPrimaryKey, CheckNodePrimaryKey, checkAttribute, ExtraCondition, "招标清单", ref dtOfUnifiedItemOfDB);

        // Clone copies only the columns, so the import table starts with the same schema as the
        // tender table. Whatever the caller passed in is replaced.
        dtOfIsMatchBQItemInfo = dtOfUnifiedItemOfDB.Clone();
        string orderType = "";
        // The label written into 所属清单 for the second file depends on the solution type: 招标 gives
        // 控制价清单, and any other type gives 投标清单.
        if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.招标)
        {
          orderType = "控制价清单";
        }
        else
        {
          orderType = "投标清单";
        }

        InitCheckData(ControlPriceItemPath, CheckPath, CheckNodeName, CheckBlock, CheckBlockPrimaryKey, CheckNodePrimaryKey, checkAttribute, ExtraCondition, orderType, ref dtOfIsMatchBQItemInfo);

        // dtOfErrt is an empty table with the shared schema, and every branch builds its result
        // rows in a table of this shape.
        DataTable dtOfErrt = dtOfIsMatchBQItemInfo.Clone();
        dtOfErrt.Clear();

        switch (CheckType)
        {
          // All reports differences in both directions. The first CompareTable walks the import
          // rows and keeps those with no equal tender row. The second walks the tender rows and
          // keeps those with no equal import row. errMsg keeps the text of the last comparison
          // that failed.
          case "All":
            #region 做差集(增加项)
            DataTable dtComTemp1 = dtOfErrt.Clone();
            DataTable dtComTemp2 = dtOfErrt.Clone();
            dtComTemp1.Clear();
            dtComTemp2.Clear();
            CompareTable(dtOfUnifiedItemOfDB, dtOfIsMatchBQItemInfo, checkAttribute, CheckNodePrimaryKey, CheckBlockPrimaryKey, CheckNodeName, ref dtComTemp1, ref errMsg);

            #endregion 做差集(增加项)
            #region 做差集(缺失项)
            CompareTable(dtOfIsMatchBQItemInfo, dtOfUnifiedItemOfDB, checkAttribute, CheckNodePrimaryKey, CheckBlockPrimaryKey, CheckNodeName, ref dtComTemp2, ref errMsg);

            #endregion 做差集(缺失项)
            #region 做差集(修改项)
            // Merge appends the rows of both temporary tables, and the check fails if either
            // direction found anything.
            dtOfErrt.Merge(dtComTemp1);
            dtOfErrt.Merge(dtComTemp2);
            #endregion 做差集(修改项)

            if (dtOfErrt.Rows.Count > 0)
            {
              result = false;
            }
            else
            {
              result = true;
            }
            dtOfIsMatchBQItemInfo = dtOfErrt;
            break;

          // Adder runs only the first direction, finding import rows that are missing or different
          // in the tender list, and takes its result from CompareTable directly.
          case "Adder":

            if (CompareTable(dtOfUnifiedItemOfDB, dtOfIsMatchBQItemInfo, checkAttribute, CheckNodePrimaryKey, CheckBlockPrimaryKey, CheckNodeName, ref dtOfErrt, ref errMsg))
            {
              result = true;
            }
            else
            {
              result = false;
            }
            dtOfIsMatchBQItemInfo = dtOfErrt;

            break;

          // Deleter first collects import rows whose keys exist in the tender list but whose
          // attributes differ. It then runs CompareTable on tender rows that are missing or
          // different in the import. The return value follows only the second comparison; the rows
          // of the first are merged into the output table afterwards.
          case "Deleter":

            DataTable dtOfTemp = dtOfErrt.Clone();
            dtOfTemp.Clear();
            CompareTableForDeleter(dtOfUnifiedItemOfDB, dtOfIsMatchBQItemInfo, checkAttribute, CheckNodePrimaryKey, CheckBlockPrimaryKey, CheckNodeName, ref dtOfTemp, ref errMsg);

            if (CompareTable(dtOfIsMatchBQItemInfo, dtOfUnifiedItemOfDB, checkAttribute, CheckNodePrimaryKey, CheckBlockPrimaryKey, CheckNodeName, ref dtOfErrt, ref errMsg))
            {
              result = true;
            }
            else
            {
              result = false;
            }

            dtOfIsMatchBQItemInfo = dtOfErrt;
            dtOfIsMatchBQItemInfo.Merge(dtOfTemp);
            break;

          // Any other CheckType leaves result true and the output table filled with the import
          // rows read above.
          default:

            break;
        }
      }
      catch (Exception)
      {
        // On failure the caller gets a null table, and errMsg is left as it was.
        dtOfIsMatchBQItemInfo = null;
        result = false;
      }
      return result;
    }

    /// <summary>
    /// 对tableOfBider中存在而tableOfTender与之对应的行中（Where条件是file）的字段的值（fileldValue）不存在的行插入结果表
    /// </summary>
    /// <param name="tableOfBider"></param>
    /// <param name="tableOfTender"></param>
    /// <param name="file"></param> 这些是必须完全相同的字段
    /// <param name="checkAttribute"></param>
    /// <param name="errorTable"></param>
    /// <param name="errMsg"></param>
    /// <returns></returns>
    public static bool CompareTable(DataTable tableOfTender, DataTable tableOfBider, string checkAttribute, string CheckNodePrimaryKey, string CheckBlockPrimaryKey, string CheckNodeName, ref DataTable errorTable, ref string errMsg)
    {
      bool result = true;
      try
      {
        DataRow[] items = null;
        string[] arrCheckAttribute = checkAttribute.Split('|');
        bool isWhile = true;
        // Each row of tableOfBider, the second argument, is looked up in tableOfTender, the first
        // argument. Swapping the arguments therefore swaps which file's rows are reported.
        foreach (DataRow item in tableOfBider.Rows)
        {
          List<string> listOfCondition = new List<string>();
          // The lookup keys are 单项工程名称, every ','-separated node key and then the block key, in
          // that order. An empty CheckNodePrimaryKey yields one empty key name, which InitWhere
          // cannot find as a column, so the whole call ends in the catch.
          listOfCondition.Add("单项工程名称");
          string[] arrCheckNodePrimaryKey = CheckNodePrimaryKey.Split(',');
          listOfCondition.AddRange(arrCheckNodePrimaryKey.ToArray()); listOfCondition.Add(CheckBlockPrimaryKey);
          // The "1=1 " prefix gives each " and ..." clause from InitWhere a left operand,
          // producing a filter such as "1=1  and 单项工程名称='A'  and 项目编码='010' ".
          string str = "1=1 " + InitWhere(listOfCondition.ToArray(), item);

          items = tableOfTender.Select(str);
          // isWhile is reset once per row of tableOfBider, not once per candidate, and once any
          // candidate differs it stays false. With two tender rows sharing the keys, one equal and
          // one different, the row is still reported.
          isWhile = true;

          if (items.Length > 0)
          {
            foreach (DataRow dr in items)
            {
              foreach (string itemOfAttribute in arrCheckAttribute)
              {
                // These three attributes go through ToDecimal after line breaks are removed, and
                // the results are compared. If that conversion throws, the row counts as
                // different. continue skips the text comparison below for these attributes.
                if (itemOfAttribute=="数量" || itemOfAttribute == "费率" || itemOfAttribute == "暂估单价")
                {
                  try
                  {
                    if (item[itemOfAttribute].ToString().Replace("\n", string.Empty).Replace("\r", string.Empty).ToDecimal() != dr[itemOfAttribute].ToString().Replace("\n", string.Empty).Replace("\r", string.Empty).ToDecimal())
                    {
                      isWhile = false; break;
                    }
                    continue;
                  }
                  catch
                  {
                    isWhile = false;
                    break;
                  }
                }

                // All other attributes are compared as text after \n and \r are removed, so values
                // that differ only by line breaks count as equal. The comparison is
                // case-sensitive.
                if (item[itemOfAttribute].ToString().Replace("\n", string.Empty).Replace("\r", string.Empty) != dr[itemOfAttribute].ToString().Replace("\n", string.Empty).Replace("\r", string.Empty))
                { isWhile = false; break; }
              }
            }
            if (!isWhile)
            {
              errMsg = "导入清单中的" + CheckNodeName + "信息与工程量清单信息未匹配！";
              result = false;
              // ImportRow copies the row and its values into errorTable, which must share the
              // column names to receive them.
              errorTable.ImportRow(item);
            }
          }
          else
          {
            // No row with the same keys exists at all, and the row is reported the same way as an
            // attribute difference.
            errMsg = "导入清单中的" + CheckNodeName + "信息与工程量清单信息未匹配！";
            result = false;
            errorTable.ImportRow(item);
          }
        }
      }
      catch (Exception ex)
      {
        // On an exception the caller's table reference becomes null, so rows reported before the
        // failure can no longer be reached through it.
        errMsg = ex.Message;
        errorTable = null;
        result = false;
      }
      return result;
    }

    /// <summary>
    /// 对tableOfBider中存在而tableOfTender与之对应的行中（Where条件是file）的字段的值（fileldValue）不存在的行插入结果表
    /// </summary>
    /// <param name="tableOfBider"></param>
    /// <param name="tableOfTender"></param>
    /// <param name="file"></param> 这些是必须完全相同的字段
    /// <param name="checkAttribute"></param>
    /// <param name="errorTable"></param>
    /// <param name="errMsg"></param>
    /// <returns></returns>
    public static bool CompareTableForDeleter(DataTable tableOfTender, DataTable tableOfBider, string checkAttribute, string CheckNodePrimaryKey, string CheckBlockPrimaryKey, string CheckNodeName, ref DataTable errorTable, ref string errMsg)
    {
      bool result = true;
      try
      {
        DataRow[] items = null;
        string[] arrCheckAttribute = checkAttribute.Split('|');
        bool isWhile = true;
        // Unlike CompareTable, rows of tableOfBider that find no keyed match are passed over here.
        // Only rows whose keys match but whose attributes differ are imported.
        foreach (DataRow item in tableOfBider.Rows)
        {
          // As in CompareTable, CheckNodePrimaryKey is split on ','. Text is compared without
          // removing line breaks.
          List<string> listOfWhere = new List<string>();
          listOfWhere.Add("单项工程名称");
          listOfWhere.AddRange(CheckNodePrimaryKey.Split(','));
          listOfWhere.Add(CheckBlockPrimaryKey);
          string[] arrWhere = listOfWhere.ToArray();
          string str = "1=1 " + InitWhere(arrWhere, item);

          items = tableOfTender.Select(str);
          isWhile = true;

          if (items.Length > 0)
          {
            foreach (DataRow dr in items)
            {
              foreach (string itemOfAttribute in arrCheckAttribute)
              {
                if (itemOfAttribute == "数量" || itemOfAttribute == "费率" || itemOfAttribute == "暂估单价")
                {
                  try
                  {
                    if (item[itemOfAttribute].ToString().Replace("\n", string.Empty).Replace("\r", string.Empty).ToDecimal() != dr[itemOfAttribute].ToString().Replace("\n", string.Empty).Replace("\r", string.Empty).ToDecimal())
                    {
                      isWhile = false; break;
                    }
                    continue;
                  }
                  catch
                  {
                    isWhile = false;
                    break;
                  }
                }

                if (item[itemOfAttribute].ToString() != dr[itemOfAttribute].ToString())
                { isWhile = false; break; }
              }
            }
            // As in CompareTable, isWhile is reset once per outer row, so one differing candidate
            // among several keyed matches is enough to report the row.
            if (!isWhile)
            {
              errMsg = "导入清单中的" + CheckNodeName + "信息与工程量清单信息未匹配！";
              result = false;
              errorTable.ImportRow(item);
            }
          }
        }
      }
      catch (Exception ex)
      {
        errMsg = ex.Message;
        errorTable = null;
        result = false;
      }
      return result;
    }

    /// <summary>
    /// 格式化主键（根据主键将XML结构与DataTable结构对应）
    /// </summary>
    /// <param name="arrPrimaryKeys"></param>
    /// <param name="item"></param>
    /// <returns></returns>
    public static string InitWhere(string[] arrPrimaryKeys, DataRow item)
    {
      string result = string.Empty;
      string strOfValue = string.Empty;
      try
      {
        foreach (var itemOfKey in arrPrimaryKeys)
        {
          // Each key adds " and key='value' " with any single quote in the value doubled, so A'B
          // becomes 'A''B'. Key names go in unquoted, so they must be usable as column references
          // in a DataTable filter. item[itemOfKey] throws for a key that is not a column of the
          // row's table.
          strOfValue = item[itemOfKey].ToString().Replace("'", "''"); result = result + " and " + itemOfKey + "='" + strOfValue + "' ";
        }
      }
      catch (Exception)
      {
        // A missing key column fails the comparison: an empty clause would match every row.
        throw;
      }
      return result;
    }

    /// <summary>
    /// 将清单数据导入到指定表中
    /// </summary>
    /// <param name="path">xml导入文件路径</param>
    /// <param name="CheckNodeName">检查节点名称</param>
    /// <param name="CheckCell">验证节点所在的块级单位节点名称：清单，多个清单则分号分割。 </param>
    /// <param name="CheckBlockPrimaryKey">验证节点所在的块级单位节点名称中的属性：项目编码，多个则分号分割。</param>
    /// <param name="CheckNodePrimaryKey">检查节点主键（如项目编码）</param>
    /// <param name="checkAttribute">检查属性</param>
    /// <param name="dtOfData">清单数据</param>
    public static void InitCheckData(string path, string CheckPath, string CheckNodeName, string CheckCell, string CheckBlockPrimaryKey, string CheckNodePrimaryKey, string checkAttribute, string extraCondition, string orderType, ref DataTable dtOfData)
    {
      // 使用XmlDocument，打开要检查的xml文件
      XmlDocument doc = new XmlDocument();
      // The document is loaded on every call. CheckPath must select a node, because its children
      // are iterated directly.
      doc.Load(path);
      //检查正确的路径,并往下遍历
      XmlNode x = doc.SelectSingleNode(CheckPath);
      // Direct children of the selected node are walked with no parent, so a block found at this
      // first level gets an empty single-project name.
      foreach (XmlNode item in x.ChildNodes)
      {
        RecursionXmlNodeToTable(null, item, CheckNodeName, CheckCell, CheckBlockPrimaryKey, CheckNodePrimaryKey, checkAttribute, extraCondition, orderType, ref dtOfData);
      }
    }

    /// <summary>
    /// 递归
    /// </summary>
    /// <param name="parentNode"></param>
    /// <param name="itemOfData"></param>
    /// <param name="CheckNodeName"></param>
    /// <param name="CheckCell"></param>
    /// <param name="CheckBlockPrimaryKey"></param>
    /// <param name="CheckNodePrimaryKey"></param>
    /// <param name="checkAttribute"></param>
    /// <param name="dtOfData"></param>
    public static void RecursionXmlNodeToTable(XmlNode parentNode, XmlNode itemOfData, string CheckNodeName, string CheckCell, string CheckBlockPrimaryKey, string CheckNodePrimaryKey, string checkAttribute, string extraCondition, string orderType, ref DataTable dtOfData)
    {
      string BlockNodeNameValue = string.Empty;
      string singleProjectName = string.Empty;

      // CheckCell is compared as one whole element name. A matching node is handed to
      // InitCheckData2Table and is not walked further here. Any other node is walked with itself
      // as the parent of its children.
      if (itemOfData.Name.Equals(CheckCell))
      {
        // The block key value stays empty when the attribute is absent, and the row column is
        // still written with the empty string.
        if (itemOfData.Attributes[CheckBlockPrimaryKey] != null)
        {
          BlockNodeNameValue = itemOfData.GetValue(CheckBlockPrimaryKey);//项目编码
        }

        if (parentNode != null && parentNode.Attributes["单项工程名称"] != null)
        {
          singleProjectName = parentNode.GetValue("单项工程名称");
        }

        // This test comes after the 单项工程名称 test, so when the parent has both attributes the 名称
        // value wins.
        if (parentNode != null && parentNode.Attributes["名称"] != null)
        {
          singleProjectName = parentNode.GetValue("名称");
        }

        InitCheckData2Table(itemOfData, CheckNodeName, CheckBlockPrimaryKey, BlockNodeNameValue, CheckNodePrimaryKey, checkAttribute, extraCondition, singleProjectName, orderType, ref dtOfData);
      }
      else
      {
        foreach (XmlNode item in itemOfData.ChildNodes)
        {
          RecursionXmlNodeToTable(itemOfData, item, CheckNodeName, CheckCell, CheckBlockPrimaryKey, CheckNodePrimaryKey, checkAttribute, extraCondition, orderType, ref dtOfData);
        }
      }
    }

    /// <summary>
    /// 初始化表
    /// </summary>
    /// <param name="UnitProjectNode">当前节点</param>
    /// <param name="checkNodeName">检查节点名称</param>
    /// <param name="CheckBlockPrimaryKey">块级属性</param>
    /// <param name="checkAttribute">检查属性</param>
    /// <param name="singleProjectName">单项工程名称的值</param>
    /// <param name="dtOfTable">表</param>
    public static void InitCheckData2Table(XmlNode UnitProjectNode, string checkNodeName, string CheckBlockPrimaryKey, string BlockNodeNameValue, string CheckNodePrimaryKey, string checkAttribute, string extraCondition, string singleProjectName, string orderType, ref DataTable dtOfTable)
    {
      if (UnitProjectNode.HasChildNodes)
      {
        foreach (XmlNode item in UnitProjectNode.ChildNodes)
        {
          // Matching nodes become rows and are not searched below. Other children are searched
          // recursively with the same block values, so items at any depth under the block are
          // collected.
          if (item.Name == checkNodeName)
          {
            // With no extra condition every matching node becomes a row. The two branches below
            // build the same row, but only after a filter.
            if (string.IsNullOrEmpty(extraCondition))
            {
              //主键不可为空
              DataRow dr = dtOfTable.NewRow();
              // Each row starts with fixed texts for the message and the severity; the file label
              // and the block values come from the caller.
              dr["错误信息"] = "清单中" + checkNodeName + "信息不匹配";
              dr["所属清单"] = orderType;
              dr["单项工程名称"] = singleProjectName;
              dr[CheckBlockPrimaryKey] = BlockNodeNameValue;
              string[] arr = CheckNodePrimaryKey.Split(',');
              for (int i = 0; i < arr.Length; i++)
              {
                // Key and attribute columns are written only when the node has that attribute;
                // otherwise they stay DBNull, whose ToString() is the empty string when
                // CompareTable reads them. dtOfTable needs a column for every key and attribute
                // name, because writing to a missing column throws.
                if (item.Attributes[arr[i]] != null)
                {
                  dr[arr[i]] = item.GetValue(arr[i]);
                }
              }

              string[] arrCheckAttribute = checkAttribute.Split('|');

              foreach (string itemOfAttribute in arrCheckAttribute)
              {
                if (item.Attributes[itemOfAttribute] != null)
                {
                  dr[itemOfAttribute] = item.GetValue(itemOfAttribute);
                }
              }
              dr["错误类型"] = "严重";
              dtOfTable.Rows.Add(dr);
            }
            else
            {
              // extraCondition is read as "attribute,operator,value" split on ','. Operator "="
              // keeps nodes whose attribute equals the value, and any other operator keeps nodes
              // whose attribute differs. Example: "类型,=,1" keeps nodes with 类型 "1", while
              // "类型,!=,1" keeps all others. Fewer than three parts throws.
              string[] arr2 = extraCondition.Split(',');
              if (arr2[1] == "=")
              {
                // The parts are compared exactly as split, with no trimming, so "类型, =, 1" puts "
                // =" in the operator slot and takes the other branch.
                if (item.GetValue(arr2[0]) == arr2[2])
                {
                  //主键不可为空
                  DataRow dr = dtOfTable.NewRow();
                  dr["错误信息"] = "清单中" + checkNodeName + "信息不匹配";
                  dr["所属清单"] = orderType;
                  dr["单项工程名称"] = singleProjectName;
                  dr[CheckBlockPrimaryKey] = BlockNodeNameValue;
                  string[] arr = CheckNodePrimaryKey.Split(',');
                  for (int i = 0; i < arr.Length; i++)
                  {
                    if (item.Attributes[arr[i]] != null)
                    {
                      dr[arr[i]] = item.GetValue(arr[i]);
                    }
                  }

                  string[] arrCheckAttribute = checkAttribute.Split('|');

                  foreach (string itemOfAttribute in arrCheckAttribute)
                  {
                    if (item.Attributes[itemOfAttribute] != null)
                    {
                      dr[itemOfAttribute] = item.GetValue(itemOfAttribute);
                    }
                  }
                  dr["错误类型"] = "严重";
                  dtOfTable.Rows.Add(dr);
                }
              }
              else
              {
                // Any operator text other than "=" lands here, including "!=" or "<>", and keeps
                // nodes whose value differs.
                if (item.GetValue(arr2[0]) != arr2[2])
                {
                  //主键不可为空
                  DataRow dr = dtOfTable.NewRow();
                  dr["错误信息"] = "清单中" + checkNodeName + "信息不匹配";
                  dr["所属清单"] = orderType;
                  dr["单项工程名称"] = singleProjectName;
                  dr[CheckBlockPrimaryKey] = BlockNodeNameValue;
                  string[] arr = CheckNodePrimaryKey.Split(',');
                  for (int i = 0; i < arr.Length; i++)
                  {
                    if (item.Attributes[arr[i]] != null)
                    {
                      dr[arr[i]] = item.GetValue(arr[i]);
                    }
                  }

                  string[] arrCheckAttribute = checkAttribute.Split('|');

                  foreach (string itemOfAttribute in arrCheckAttribute)
                  {
                    if (item.Attributes[itemOfAttribute] != null)
                    {
                      dr[itemOfAttribute] = item.GetValue(itemOfAttribute);
                    }
                  }
                  dr["错误类型"] = "严重";
                  dtOfTable.Rows.Add(dr);
                }
              }
            }
          }
          else
          {
            InitCheckData2Table(item, checkNodeName, CheckBlockPrimaryKey, BlockNodeNameValue, CheckNodePrimaryKey, checkAttribute, extraCondition, singleProjectName, orderType, ref dtOfTable);
          }
        }
      }
    }

    /// <summary>
    /// 检查清单的费用项是否与标准库匹配
    /// </summary>
    /// <param name="DataPath">项目文件路径</param>
    /// <param name="CheckXmlPath">标准库文件</param>
    /// <param name="checkPath">项目节点名称（如：//LBItem/DBGCItem/DWGCItem/FYZAItem）</param>
    /// <param name="CheckNodePath">清单下一级名称，如：一般这个是和清单名称一样的</param>
    /// <param name="checkNodeName">检查部分节点的名称，即<检查部分 调价系数=""></检查部分></param>
    /// <param name="CheckNodePrimaryKey">检查部分节点对应的主键名称,如项目编码的主键为序号</param>
    /// <param name="CheckBlock">块级单位工程节点，如：“单" + "位工程",</param>
    /// <param name="checkAttribute">检查属性集合</param>
    /// <param name="checkBlockPrimaryKey">块级单位工程中的主键</param>
    /// <param name="errMsg">错误信息</param>
    /// <param name="dtOfNullOrEmptyInfo">错误信息集合</param>
    /// <returns></returns>
    public static bool CheckCostAggregation(string DataPath, string CheckXmlPath, string checkPath, string CheckNodePath, string checkNodeName, string CheckNodePrimaryKey, string CheckBlock, string CheckBlockPrimaryKey, string checkAttribute, ref string errMsg, ref DataTable dtOfNullOrEmptyInfo)
    {
      bool result = true;
      try
      {
        XmlDocument doc = new XmlDocument();
        // One XmlDocument is used for both files. The project file is loaded and x is taken from
        // it before the same object loads the standard library, whose root element must be named
        // Root.
        doc.Load(DataPath);

        #region 加载当前xml
        //检查正确的路径,并往下遍历
        XmlNode x = doc.SelectSingleNode(checkPath);
        #endregion

        #region  加载标准库xml
        doc.Load(CheckXmlPath);
        //检查正确的路径,并往下遍历
        XmlNode RootOfCheckData = doc.SelectSingleNode("Root");
        #endregion

        #region 循环检查
        // The walker may set errMsg through its child count check, and that text is read below.
        if (x.HasChildNodes)
        {
          CheckCostAggregationForCheckBlock(x, CheckBlock, CheckBlockPrimaryKey, CheckNodePath, checkNodeName, CheckNodePrimaryKey, checkAttribute, RootOfCheckData, ref errMsg, ref dtOfNullOrEmptyInfo);
        }
        #endregion

        // Rows decide first, with a fixed message. Otherwise a non-empty errMsg fails the check
        // with its own text. Because the incoming value also counts, callers should pass errMsg
        // empty, and rows already in the table before the call also make the check fail.
        if (dtOfNullOrEmptyInfo.Rows.Count > 0)
        {
          result = false;
          errMsg = "清单数据与标准库不一致。";
        }
        else if (!string.IsNullOrEmpty(errMsg))
        {
          result = false; errMsg = errMsg;
        }
        else
        {
          result = true;
        }
      }
      catch (Exception ex)
      {
        // A missing data node or template entry surfaces here as an exception and is reported as a
        // template mismatch.
        GEB7Logger.Error("导入时检查清单的Empty:" + ex.Message);
        errMsg = "单位工程费用项与模板不匹配。";
        result = false;
      }
      return result;
    }

    /// <summary>
    /// 检查清单满足“费用项与模板” 第二步
    /// </summary>
    /// <param name="mianQutity"></param>
    /// <param name="CheckBlock">块级名称</param>
    /// <param name="CheckBlockPrimaryKey">块级主键名称</param>
    /// <param name="CheckNodePath">检查节点的路径</param>
    /// <param name="checkNodeName">检查节点名称</param>
    /// <param name="CheckNodePrimaryKey">检查节点主键名称</param>
    /// <param name="checkAttribute">检查属性</param>
    /// <param name="RootOfCheckData">检查库root节点</param>
    /// <param name="errMsg">错误信息</param>
    /// <param name="dtOfNullOrEmptyInfo">错误记载表</param>
    public static void CheckCostAggregationForCheckBlock(XmlNode mianQutity, string CheckBlock, string CheckBlockPrimaryKey, string CheckNodePath, string checkNodeName, string CheckNodePrimaryKey, string checkAttribute, XmlNode RootOfCheckData, ref string errMsg, ref DataTable dtOfNullOrEmptyInfo)
    {
      if (mianQutity.HasChildNodes)
      {
        foreach (XmlNode item in mianQutity.ChildNodes)
        {
          if (item.Name == CheckBlock)
          {
            // Both clones are overwritten below. Without a node key, the first checkNodeName child
            // of Root is the template. With a key, the XPath selects the entry whose key attribute
            // equals the block's key value. Example: checkNodeName "检查部分", key "序号" and block
            // value "3" give "检查部分[@序号='3']".
            XmlNode checkNode = RootOfCheckData.Clone();
            if (string.IsNullOrEmpty(CheckNodePrimaryKey))
            {
              checkNode = RootOfCheckData.SelectSingleNode(checkNodeName);
            }
            else
            {
              checkNode = RootOfCheckData.SelectSingleNode(checkNodeName + "[@" + CheckNodePrimaryKey + "='" + item.GetValue(CheckBlockPrimaryKey) + "']");
            }
            XmlNode BQNode = item.Clone();
            // The list node is found under the block by CheckNodePath if one is given, and by
            // checkNodeName otherwise. With no path, the same name therefore selects both the
            // template and the data.
            if (string.IsNullOrEmpty(CheckNodePath))
            {
              BQNode = item.SelectSingleNode(checkNodeName);
            }
            else
            {
              BQNode = item.SelectSingleNode(CheckNodePath);
            }
            // The unit name passed on is the block's 单位工程名称 attribute. Block nodes are not
            // searched below; only non-block children are.
            CheckCostAggregationForNode(BQNode, checkNode, checkAttribute, item.GetValue("单位工程名称"), ref errMsg, ref dtOfNullOrEmptyInfo);
          }
          else
          {
            CheckCostAggregationForCheckBlock(item, CheckBlock, CheckBlockPrimaryKey, CheckNodePath, checkNodeName, CheckNodePrimaryKey, checkAttribute, RootOfCheckData, ref errMsg, ref dtOfNullOrEmptyInfo);
          }
        }
      }
    }

    /// <summary>
    /// 用于对比标准库和清单的属性是否一致
    /// </summary>
    /// <param name="BQNode">清单数据节点 如：清单项，措施项目</param>
    /// <param name="DataOfCheckNode">标准库节点</param>
    /// <param name="checkAttribute">检查属性,分号分隔</param>
    /// <param name="BlockName">块级节点名称</param>
    /// <param name="errMsg">错误信息</param>
    /// <param name="dtOfNullOrEmptyInfo">记录错误信息</param>
    public static void CheckCostAggregationForNode(XmlNode BQNode, XmlNode DataOfCheckNode, string checkAttribute, string BlockName, ref string errMsg, ref DataTable dtOfNullOrEmptyInfo)
    {
      // checkAttribute is split on '|'. Each name must also be a column of dtOfNullOrEmptyInfo,
      // along with 错误信息, 所在单位工程名称 and 错误类型.
      string[] arrCheckAttribute = checkAttribute.Split('|');
      bool findError = true;

      // A count mismatch only sets errMsg, and the pairwise comparison still runs. Each
      // mismatching list overwrites the text, so only the last one is reported.
      if (BQNode.ChildNodes.Count != DataOfCheckNode.ChildNodes.Count)
      {
        errMsg = "单位工程名称为: " + BlockName + " 的 " + BQNode.Name + " 清单数量与标准模板不匹配！";
      }

      // Children are paired by position, not by name. Example: with data [A,B,C] and template
      // [A,C], index 0 compares A with A, index 1 is skipped because B and C differ in name, and
      // index 2 stops because the template list returns null past its end.
      for (int i = 0; i < BQNode.ChildNodes.Count; i++)
      {
        if (BQNode.ChildNodes[i] == null || DataOfCheckNode.ChildNodes[i] == null)
        {
          break;
        }
        else if (BQNode.ChildNodes[i].Name != DataOfCheckNode.ChildNodes[i].Name)
        {
          continue;
        }
        else
        {//当前清单数据节点和库里的一致，进行下一步的比较
          // A row is prepared for every name-matched pair but added only when at least one
          // attribute differs. It holds the data values, not the template values.
          DataRow dr = dtOfNullOrEmptyInfo.NewRow();
          foreach (var item in arrCheckAttribute)
          {
            if (BQNode.ChildNodes[i].GetValue(item) != DataOfCheckNode.ChildNodes[i].GetValue(item))
            {
              findError = false;
            }
            dr[item] = BQNode.ChildNodes[i].GetValue(item);
          }
          dr["错误信息"] = "【" + BQNode.Name + "部分属性】与标准库不匹配";
          dr["所在单位工程名称"] = BlockName;
          // 错误类型 is set to the element name of the data list rather than a severity.
          dr["错误类型"] = BQNode.Name;
          if (findError == false)
          {
            dtOfNullOrEmptyInfo.Rows.Add(dr);
            // The flag is set back to true after each added row, so the next pair is judged on its
            // own attributes.
            findError = true;
          }
        }
      }
    }

    /// <summary>
    /// 检查清单对应的PrimaryKey属性是否有重复的
    /// </summary>
    /// <param name="path"></param>
    /// <param name="checkPath"></param>
    /// <param name="mainNodeName"></param>
    /// <param name="checkNodes"></param>
    /// <param name="checkAttributes"></param>
    /// <param name="errMsg"></param>
    /// <returns></returns>
    public static bool CheckPrimaryKeyIsRepeat(string path, string mainNodeName, string CheckBlockName, string CheckBlockPrimaryKey, string checkNodes, string checkAttributes, ref string errMsg, ref DataTable dtOfNullOrEmptyInfo)
    {
      bool result = true;
      try
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        XmlNode x = doc.SelectSingleNode(mainNodeName);


        // Columns are added only when missing, so a table filled by an earlier check can be
        // reused. The last column is named by the whole checkAttributes string, which is read as a
        // single attribute name.
        DataColumn errmsg = new DataColumn("错误信息", System.Type.GetType("System.String"));
        if (!dtOfNullOrEmptyInfo.Columns.Contains("错误信息"))
        { dtOfNullOrEmptyInfo.Columns.Add(errmsg); }

        DataColumn checkNodeName = new DataColumn("所属清单", System.Type.GetType("System.String"));
        if (!dtOfNullOrEmptyInfo.Columns.Contains("所属清单"))
        { dtOfNullOrEmptyInfo.Columns.Add(checkNodeName); }

        DataColumn projectName = new DataColumn("单位工程名称", System.Type.GetType("System.String"));
        if (!dtOfNullOrEmptyInfo.Columns.Contains("单位工程名称"))
        { dtOfNullOrEmptyInfo.Columns.Add(projectName); }

        DataColumn checkAttribute = new DataColumn(checkAttributes, System.Type.GetType("System.String"));
        if (!dtOfNullOrEmptyInfo.Columns.Contains(checkAttributes))
        { dtOfNullOrEmptyInfo.Columns.Add(checkAttribute); }

        // If mainNodeName selects nothing, the walker throws on the null node, catches that itself
        // and returns false with its message.
        result = CheckPrimaryKeyIsRepeatFromMainNode(x, CheckBlockName, CheckBlockPrimaryKey, checkNodes, checkAttributes, ref errMsg, ref dtOfNullOrEmptyInfo);
      }
      catch (Exception ex)
      {
        GEB7Logger.Error("导入时检查清单的Empty:" + ex.Message);
        // Failures before the walker, such as a missing file, are logged and reported with the
        // empty-field text.
        errMsg = "清单有些信息为空。";
        result = false;
      }
      return result;
    }

    /// <summary>
    /// 查找并遍历MainQutity下重复的节点
    /// </summary>
    /// <param name="mainNodeName"></param>
    /// <param name="checkNodeName"></param>
    /// <param name="checkAttribute"></param>
    public static bool CheckPrimaryKeyIsRepeatFromMainNode(XmlNode mainNodeName, string CheckBlockName, string CheckBlockPrimaryKey, string checkNodes, string checkAttributes, ref string errMsg, ref DataTable dtOfNullOrEmptyInfo)
    {
      bool result = false;
      // dtOfCheckMain is an empty copy of the schema. It gathers one block's duplicates before
      // they are merged into the shared table.
      DataTable dtOfCheckMain = dtOfNullOrEmptyInfo.Clone();

      try
      {
        // The start node may itself be a block, in which case its duplicates are merged before its
        // children are visited.
        if (mainNodeName.Name.Equals(CheckBlockName))
        {
          CheckPrimaryKeyIsRepeatForBlock(mainNodeName, CheckBlockPrimaryKey, checkNodes, checkAttributes, CheckBlockName, ref errMsg, ref dtOfCheckMain);
          dtOfNullOrEmptyInfo.Merge(dtOfCheckMain);
        }

        foreach (XmlNode item in mainNodeName.ChildNodes)
        {
          // The temporary table is cleared for each child, so rows already merged are not merged
          // twice.
          dtOfCheckMain.Clear();

          if (CheckBlockName.Equals(item.Name))
          {//单位工程
            // A block child gets a fresh seen-list because the list argument is left out.
            // Duplicates are therefore found only within one block, and the same value in two
            // blocks is not reported.
            CheckPrimaryKeyIsRepeatForBlock(item, CheckBlockPrimaryKey, checkNodes, checkAttributes, CheckBlockName, ref errMsg, ref dtOfCheckMain);
          }
          else if (item.HasChildNodes)
          {
            // A non-block child recurses with the shared table itself, so its rows go straight in.
            // The outcome is read from the table below rather than from this call, and the
            // recursive call also sets errMsg when the table holds rows.
            CheckPrimaryKeyIsRepeatFromMainNode(item, CheckBlockName, CheckBlockPrimaryKey, checkNodes, checkAttributes, ref errMsg, ref dtOfNullOrEmptyInfo);
          }

          dtOfNullOrEmptyInfo.Merge(dtOfCheckMain);
        }

        // The result follows the whole shared table, including rows added by earlier calls or
        // earlier siblings.
        if (dtOfNullOrEmptyInfo.Rows.Count > 0)
        {
          result = false;
          errMsg = checkAttributes + "不可重复";
        }
        else
        {
          return true;
        }
      }
      catch (Exception ex)
      {
        // An exception, such as one from a null start node, is reported with the duplicate text
        // plus the exception message.
        errMsg = checkAttributes + "不可重复" + ex.Message;
        result = false;
      }

      return result;
    }

    /// <summary>
    /// 检查当前节点
    /// </summary>
    /// <param name="CheckBlock"></param>
    /// <param name="CheckBlockPrimaryKey"></param>
    /// <param name="checkNodes"></param>
    /// <param name="checkAttributes"></param>
    /// <param name="errMsg"></param>
    /// <param name="dtOfNullOrEmptyInfo"></param>
    public static bool CheckPrimaryKeyIsRepeatForBlock(XmlNode CheckBlock, string CheckBlockPrimaryKey, string checkNodes, string checkAttributes, string blockNodeName, ref string errMsg, ref DataTable dtOfNullOrEmptyInfo, List<string> listOfCheckAttribute = null)
    {
      bool result = false;
      // The same list is passed to recursive calls, so all levels within one block share it.
      // Values are lower-cased before they are stored and looked up, so "A01" and "a01" count as
      // duplicates.
      listOfCheckAttribute = listOfCheckAttribute == null ? new List<string>() : listOfCheckAttribute;
      try
      {
        foreach (XmlNode item in CheckBlock.ChildNodes)
        {
          if (checkNodes.Equals(item.Name))
          {
            //如果checkNodes重复则记载
            if (listOfCheckAttribute.Contains(item.GetValue(checkAttributes).ToLower()))
            {
              DataRow dr = dtOfNullOrEmptyInfo.NewRow();
              dr["错误信息"] = checkAttributes + "不可重复";
              dr["所属清单"] = checkNodes + "【" + checkAttributes + "】不可重复";
              // The unit name is the 名称 attribute of the nearest ancestor named blockNodeName;
              // GetBlockNode covers the case where no such ancestor exists.
              dr["单位工程名称"] = GetBlockNode(blockNodeName, item).GetValue("名称");
              dr[checkAttributes] = item.GetValue(checkAttributes);
              dtOfNullOrEmptyInfo.Rows.Add(dr);
            }
            listOfCheckAttribute.Add(item.GetValue(checkAttributes).ToLower());
          }
          else if (item.HasChildNodes)
          {
            // Matching nodes are not searched below; other children that have children are.
            CheckPrimaryKeyIsRepeatForBlock(item, CheckBlockPrimaryKey, checkNodes, checkAttributes, blockNodeName, ref errMsg, ref dtOfNullOrEmptyInfo, listOfCheckAttribute);
          }
        }
        result = false;
      }
      catch (Exception)
      {
        result = false;
      }

      return result;
    }

    /// <summary>
    /// Walks up from sonNode and returns the first node, itself included, whose name is
    /// blockNodeName. If none matches, the loop stops at the node that has no parent and returns
    /// it; for a node in a loaded document, that is the XmlDocument itself.
    /// </summary>
    public static XmlNode GetBlockNode(string blockNodeName, XmlNode sonNode)
    {
      XmlNode result = sonNode;
      try
      {
        // result and sonNode move together: the loop tests the name of result but the parent of
        // sonNode.
        while (result.Name != blockNodeName && sonNode.ParentNode != null)
        {
          result = sonNode.ParentNode;
          sonNode = sonNode.ParentNode;
        }
      }
      catch
      {
        // result becomes null on an exception, for example when sonNode is null and result.Name is
        // read.
        result = null;
      }

      return result;
    }

    /// <summary>
    /// 检查指定节点的属性值是否重复
    /// </summary>
    /// <param name="checkPath">检查节点的路径</param>
    /// <param name="checkNodeName">检查节点名称</param>
    /// <param name="checkAttribute">检查属性</param>
    /// <returns></returns>
    public static bool CheckKeyRepeat(string path, string checkPath, string mainNodeName, string checkNodes, string checkAttributes, ref string errMsg)
    {
      bool result = true;
      try
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        //检查正确的路径,并往下遍历
        XmlNode x = doc.SelectSingleNode(mainNodeName);
        //检查正确的路径,并往下遍历
        if (x.HasChildNodes)
        {
          // The walker writes errMsg only on a duplicate, so a true result depends on errMsg
          // arriving empty. When the selected node has no children, the check passes without
          // running the walker.
          CheckKeyRepeatMsd(x, checkNodes, checkAttributes, ref errMsg);
          if (string.IsNullOrEmpty(errMsg))
          {
            return true;
          }
          else
          {
            return false;
          }
        }
      }
      catch (Exception ex)
      {
        // A missing node or file lands here and is reported with the empty-field text.
        GEB7Logger.Error("导入时检查清单的Empty:" + ex.Message);
        errMsg = "清单有些信息为空。";
        result = false;
      }
      return result;
    }

    /// <summary>
    /// 查找并遍历MainQutity下重复的节点
    /// </summary>
    /// <param name="mainNodeName"></param>
    /// <param name="checkNodeName"></param>
    /// <param name="checkAttribute"></param>
    public static void CheckKeyRepeatMsd(XmlNode mianQutity, string checkNodeName, string checkAttribute, ref string dtOfNullOrEmptyInfo)
    {
      // The seen-list is local to each call, so only siblings under the same parent are compared;
      // two matching nodes under different parents with the same value are not reported. Values
      // are compared exactly, without lower-casing.
      List<string> list = new List<string>();
      if (mianQutity.HasChildNodes)
      {
        foreach (XmlNode item in mianQutity.ChildNodes)
        {
          if (item.Name == checkNodeName)
          {
            string ss = item.GetSafeAttributeValue(checkAttribute);
            if (list.Contains(ss))
            {
              // return leaves only the current level. Outer levels keep walking and may set the
              // same message again.
              dtOfNullOrEmptyInfo = (checkAttribute + "重复！"); return;
            }
            else
            {
              list.Add(ss);
            }
          }
          else
          {
            CheckKeyRepeatMsd(item, checkNodeName, checkAttribute, ref dtOfNullOrEmptyInfo);
          }
        }
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="path"></param>
    /// <param name="mainNodeName"></param>
    /// <param name="checkNodes"></param>
    /// <param name="CheckNodePrimaryKey">项目编码,分部分项主键</param>
    /// <param name="checkAttributes"></param>
    /// <param name="check0"></param>
    /// <param name="errMsg"></param>
    /// <returns></returns>
    public static bool CheckNegative(string path, string mainNodeName, string checkNodes, string CheckNodePrimaryKey, string checkAttributes, string check0, ref string errMsg)
    {
      bool result = true;
      try
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        //检查正确的路径,并往下遍历
        XmlNode x = doc.SelectSingleNode(mainNodeName);
        //检查正确的路径,并往下遍历
        if (x.HasChildNodes)
        {
          // The walker writes errMsg only on a finding or an exception, so a true result needs
          // errMsg to arrive empty.
          CheckNegativeMsd(x, checkNodes, CheckNodePrimaryKey, checkAttributes, check0, ref errMsg);
          if (string.IsNullOrEmpty(errMsg))
          {
            return true;
          }
          else
          {
            return false;
          }
        }
      }
      catch (Exception ex)
      {
        GEB7Logger.Error("导入时检查清单的Empty:" + ex.Message);
        errMsg = "清单有些信息为空。";
        result = false;
      }
      return result;

    }

    /// <summary>
    /// 查找并遍历节点下属性值为负数（或为0）的节点
    /// </summary>
    /// <param name="mainNodeName"></param>
    /// <param name="checkNodeName"></param>
    /// <param name="checkAttribute"></param>
    public static void CheckNegativeMsd(XmlNode mianQutity, string checkNodeName, string CheckNodePrimaryKey, string checkAttribute, string check0, ref string ErroMsg)
    {
      if (mianQutity.HasChildNodes)
      {
        foreach (XmlNode item in mianQutity.ChildNodes)
        {
          if (item.Name == checkNodeName)
          {
            try
            {
              string ss = item.GetSafeAttributeValue(checkAttribute);
              // Convert.ToDecimal parses with the current culture. Text that is not a number
              // throws, and the full exception text becomes the message.
              decimal vv = Convert.ToDecimal(ss);
              if (vv < 0)
              {
                // The message names the key attribute and its value so the node can be found.
                // return ends only this level, so a later finding in an outer loop overwrites the
                // text and the message names the last offending node reached.
                ErroMsg = CheckNodePrimaryKey + "为：" + item.GetSafeAttributeValue(CheckNodePrimaryKey) + checkNodeName + "中属性：" + checkAttribute + "的值不能小于0！"; return;
              }
              // Zero is rejected only when check0 is "0". Example: "-1" always fails, "0" fails
              // with check0 "0" and passes with any other check0, and "5" passes.
              if (vv == 0 && check0 == "0")
              {
                ErroMsg = CheckNodePrimaryKey + "为：" + item.GetSafeAttributeValue(CheckNodePrimaryKey) + checkNodeName + "中属性：" + checkAttribute + "的值不能为0！"; return;
              }
            }
            catch (Exception ex)
            {
              ErroMsg = ex.ToString();
              return;
            }

          }
          else
          {
            CheckNegativeMsd(item, checkNodeName, CheckNodePrimaryKey, checkAttribute, check0, ref ErroMsg);
          }
        }
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="path"></param>
    /// <param name="mainNodeName"></param>
    /// <param name="checkNodes"></param>
    /// <param name="checkAttributes"></param>
    /// <param name="check0"></param>
    /// <param name="errMsg"></param>
    /// <returns></returns>
    public static bool CheckNegative(string path, string mainNodeName, string checkNodes, string checkAttributes, string check0, ref string errMsg)
    {
      bool result = true;
      try
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        //检查正确的路径,并往下遍历
        XmlNode x = doc.SelectSingleNode(mainNodeName);
        //检查正确的路径,并往下遍历
        if (x.HasChildNodes)
        {
          // The flow is the same as in the overload above, but the messages written here carry no
          // key value.
          CheckNegativeMsd(x, checkNodes, checkAttributes, check0, ref errMsg);
          if (string.IsNullOrEmpty(errMsg))
          {
            return true;
          }
          else
          {
            return false;
          }
        }
      }
      catch (Exception ex)
      {
        GEB7Logger.Error("导入时检查清单的Empty:" + ex.Message);
        errMsg = "清单有些信息为空。";
        result = false;
      }
      return result;

    }

    /// <summary>
    /// 查找并遍历节点下属性值为负数（或为0）的节点
    /// </summary>
    /// <param name="mainNodeName"></param>
    /// <param name="checkNodeName"></param>
    /// <param name="checkAttribute"></param>
    public static void CheckNegativeMsd(XmlNode mianQutity, string checkNodeName, string checkAttribute, string check0, ref string dtOfNullOrEmptyInfo)
    {
      if (mianQutity.HasChildNodes)
      {
        foreach (XmlNode item in mianQutity.ChildNodes)
        {
          if (item.Name == checkNodeName)
          {
            try
            {
              string ss = item.GetSafeAttributeValue(checkAttribute);
              // The rules match the keyed overload: negatives always fail, zero fails only with
              // check0 "0", and unparsable text reports the exception text.
              decimal vv = Convert.ToDecimal(ss);
              if (vv < 0)
              {
                dtOfNullOrEmptyInfo = (checkAttribute + "的值不能小于0！"); return;
              }
              if (vv == 0 && check0 == "0")
              {
                dtOfNullOrEmptyInfo = (checkAttribute + "的值不能为0！"); return;
              }
            }
            catch (Exception ex)
            {
              dtOfNullOrEmptyInfo = ex.ToString(); return;
            }
          }
          else
          {
            CheckNegativeMsd(item, checkNodeName, checkAttribute, check0, ref dtOfNullOrEmptyInfo);
          }
        }
      }
    }

    /// <summary>
    /// 检查属性值是否等于指定的值
    /// </summary>
    /// <param name="path"></param>
    /// <param name="checkPath"></param>
    /// <param name="checkNodes"></param>
    /// <param name="checkAttributes"></param>
    /// <param name="errMsg"></param>
    /// <returns></returns>
    public static bool CheckAttrbuteEqualsStaticValue(string path, string mainNodeName, string checkNodes, string CheckNodePrimaryKey, string checkAttributes, string StaticValue, string ExtraCondition, ref string errMsg)
    {
      bool result = true;
      try
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        //检查正确的路径,并往下遍历
        XmlNode x = doc.SelectSingleNode(mainNodeName);
        //检查正确的路径,并往下遍历
        if (x.HasChildNodes)
        {
          // This calls the node overload of the same name, and a true result needs errMsg to
          // arrive empty.
          CheckAttrbuteEqualsStaticValue(x, checkNodes, CheckNodePrimaryKey, checkAttributes, StaticValue, ExtraCondition, ref errMsg);
          if (string.IsNullOrEmpty(errMsg))
          {
            return true;
          }
          else
          {
            return false;
          }
        }
      }
      catch (Exception ex)
      {
        GEB7Logger.Error("导入时检查清单的Empty:" + ex.Message);
        errMsg = "清单有些信息为空。";
        result = false;
      }
      return result;

    }

    /// <summary>
    /// Walks nodes named checkNodeName and requires their checkAttribute to equal StaticValue
    /// exactly, with case sensitivity. ExtraCondition, when given, is "attribute,operator,value":
    /// with "=" only nodes whose attribute equals the value are checked, and with any other
    /// operator only nodes whose attribute differs. Example: "类型,=,2" with StaticValue "0" requires
    /// "0" only on nodes whose 类型 is "2". Matching nodes are not searched below.
    /// </summary>
    public static void CheckAttrbuteEqualsStaticValue(XmlNode mianQutity, string checkNodeName, string CheckNodePrimaryKey, string checkAttribute, string StaticValue, string ExtraCondition, ref string ErroMsg)
    {
      if (mianQutity.HasChildNodes)
      {
        foreach (XmlNode item in mianQutity.ChildNodes)
        {
          if (item.Name == checkNodeName)
          {
            try
            {
              if (string.IsNullOrEmpty(ExtraCondition))
              {
                if (item.GetSafeAttributeValue(checkAttribute).Equals(StaticValue) == false)
                {
                  // On a finding the message is set and this level returns, but outer levels
                  // continue.
                  ErroMsg = CheckNodePrimaryKey + "为：" + item.GetSafeAttributeValue(CheckNodePrimaryKey) + checkNodeName + "中属性：" + checkAttribute + "的值不合法，请检查！"; return;
                }
              }
              else
              {
                string[] arrOfExtraCondition = ExtraCondition.Split(',');
                if (arrOfExtraCondition[1] == "=")
                {
                  if (item.GetValue(arrOfExtraCondition[0]) == arrOfExtraCondition[2] && item.GetSafeAttributeValue(checkAttribute).Equals(StaticValue) == false)
                  {
                    ErroMsg = CheckNodePrimaryKey + "为：" + item.GetSafeAttributeValue(CheckNodePrimaryKey) + checkNodeName + "中属性：" + checkAttribute + "的值不合法，请检查！"; return;
                  }
                }
                else
                {
                  if (item.GetValue(arrOfExtraCondition[0]) != arrOfExtraCondition[2] && item.GetSafeAttributeValue(checkAttribute).Equals(StaticValue) == false)
                  {
                    ErroMsg = CheckNodePrimaryKey + "为：" + item.GetSafeAttributeValue(CheckNodePrimaryKey) + checkNodeName + "中属性：" + checkAttribute + "的值不合法，请检查！"; return;
                  }
                }
              }
            }
            catch (Exception ex)
            {
              // Any exception, such as one from an ExtraCondition with fewer than three parts,
              // replaces the message with the exception text.
              ErroMsg = ex.ToString();
              return;
            }

          }
          else
          {
            CheckAttrbuteEqualsStaticValue(item, checkNodeName, CheckNodePrimaryKey, checkAttribute, StaticValue, ExtraCondition, ref ErroMsg);
          }
        }
      }
    }

    /// <summary>
    /// 比较原文件与当前的文件结构
    /// </summary>
    /// <param name="path"></param>
    /// <param name="checkPath"></param>
    /// <param name="checkNodes"></param>
    /// <param name="checkAttributes"></param>
    /// <param name="errMsg"></param>
    /// <returns></returns>
    public static bool CheckTheStructureConsistent(string path, string checkPath, string mainNodeName, string checkNodes, string checkAttributes, ref string errMsg)
    {
      bool result = true;
      try
      {
        // path is the file being checked and checkPath is the reference file, and both are
        // flattened the same way. If either fails to load, InitXmlStructure returns null and the
        // Rows access below throws into the catch.
        DataTable dtOfCheckData = InitXmlStructure(path, mainNodeName, checkNodes, checkAttributes); //检查的数据
        DataTable dtOfDataOfDB = InitXmlStructure(checkPath, mainNodeName, checkNodes, checkAttributes);//数据

        DataRow[] rows = null;

        // Totals are compared first, so the per-row loop below only runs when both tables have the
        // same number of entries.
        if (dtOfDataOfDB.Rows.Count != dtOfCheckData.Rows.Count)
        {
          errMsg = "导入清单结构与清单结构条目个数不一致！";
          return false;
        }

        foreach (DataRow item in dtOfCheckData.Rows)
        {
          // A row is identified by path, name and parent depth. The reference table must hold as
          // many matching entries as the checked table. Single quotes are doubled so that values
          // containing ' do not end the filter literal.
          string filterOfRow = "节点名称='" + item["节点名称"].ToString().Replace("'", "''") + "' and 名称='" + item["名称"].ToString().Replace("'", "''") + "' and 上级编号='" + item["上级编号"].ToString().Replace("'", "''") + "'";
          rows = dtOfDataOfDB.Select(filterOfRow);
          // The loop keeps going after a mismatch, and every mismatch leaves the same message.
          if (rows.Count() != dtOfCheckData.Select(filterOfRow).Length)
          {
            if (rows.Count() == 0)
            {
              errMsg = "导入清单结构与清单结构条目个数不一致！"; result = false;
            }
            else
            {
              errMsg = "导入清单结构与清单结构条目个数不一致！";
              result = false;
            }
          }
        }
      }
      catch (Exception ex)
      {
        result = false;
        errMsg = "导入清单结构与清单结构条目个数不一致" + ex.Message;
      }
      return result;
    }

    /// <summary>
    /// Builds a flat table of the selected nodes under mainNodeName with four string columns. It
    /// returns null when anything fails, such as a missing file or a path that selects nothing.
    /// checkNodes and checkAttributes are ','-separated lists paired by index.
    /// </summary>
    public static DataTable InitXmlStructure(string path, string mainNodeName, string checkNodes, string checkAttributes)
    {
      DataTable dtOfInfo = null;
      try
      {
        #region dtOfInfo
        dtOfInfo = new DataTable("XmlStructure");
        DataColumn id = new DataColumn("编号", System.Type.GetType("System.String"));
        DataColumn nodeName = new DataColumn("节点名称", System.Type.GetType("System.String"));
        DataColumn Name = new DataColumn("名称", System.Type.GetType("System.String"));
        DataColumn address = new DataColumn("上级编号", System.Type.GetType("System.String"));
        dtOfInfo.Columns.Add(id);
        dtOfInfo.Columns.Add(nodeName);
        dtOfInfo.Columns.Add(Name);
        dtOfInfo.Columns.Add(address);
        #endregion

        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        //检查正确的路径,并往下遍历
        XmlNode x = doc.SelectSingleNode(mainNodeName);

        // The walk starts at depth 0 with an empty path, so top-level entries get 编号 "1" and 上级编号
        // 0.
        InitTable(x.ChildNodes, checkNodes.Split(','), checkAttributes.Split(','), 0, "", dtOfInfo);
      }
      catch (Exception)
      {
        dtOfInfo = null;
      }
      return dtOfInfo;
    }

    /// <summary>
    /// Adds one row for each entry in checkNodes whose name equals the node, reading the attribute
    /// at the same index, so checkAttributes needs an entry at every matched index. 编号 is the depth
    /// rather than a unique id: every node at the same level shares it, and 上级编号 is the depth
    /// above. Example: a child of a top-level node gets 编号 "2", 上级编号 1 and 节点名称 "/Parent/Child".
    /// </summary>
    private static void InitTable(XmlNodeList nodes, string[] checkNodes, string[] checkAttributes, int fatherId, string fatherName, DataTable dtOfInfo)
    {
      string id = (fatherId + 1).ToString();
      foreach (XmlNode item in nodes)
      {
        for (int i = 0; i < checkNodes.Length; i++)
        {
          if (checkNodes[i].Equals(item.Name))
          {
            DataRow dr = dtOfInfo.NewRow();
            dr["编号"] = id;
            dr["节点名称"] = fatherName + "/" + item.Name;
            dr["名称"] = item.GetValue(checkAttributes[i]);
            dr["上级编号"] = fatherId;
            dtOfInfo.Rows.Add(dr);
          }
        }
        // Unlike the other walkers, this one also descends into nodes that produced a row, so
        // nested matches are all listed.
        if (item.HasChildNodes)
        {
          InitTable(item.ChildNodes, checkNodes, checkAttributes, int.Parse(id), fatherName + "/" + item.Name, dtOfInfo);
        }
      }
    }

    /// <summary>
    /// Every call shares this field: CheckXmlValidate clears and reads it, and
    /// ValidationEventCallBack appends to it. One validation must therefore finish before another
    /// starts for its messages to stay separate.
    /// </summary>
    public static string ErrString = string.Empty;
  }
}
