/*
 * Holds one SolutionModel as the current solution and passes open and save calls to it. Opening a
 * path that does not exist removes it from the recent list and throws.
 */
using System;
using System.IO;

namespace DALMELIO.Framework {
  public class SlnService {
    public void SaveSln() {
      this.CurrentSln.Save();
    }

    public SolutionModel CurrentSln { get; set; } = new SolutionModel();

    /// <summary>
    /// 打开solution文件
    /// </summary>
    /// <param name="sln">solution文件地址</param>
    public void OpenSln(string sln) {
      if (!File.Exists(sln)) {
        RecentlyLogHelper.Solution.RemoveRecently(sln);
        throw new Exception("文件不存在");
      }
      this.CurrentSln.InitSln(sln);
    }

    /// <summary>
    /// 关闭solution文件
    /// </summary>
    public void CloseSln() {
      ServiceManager.LogOperation("Close");
    }
  }
}
