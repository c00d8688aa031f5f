/*
 * Shows a Loading control, built from the callback and message, by setting it as the workbench's
 * ModelWorkbenchPad.
 */
using System;
using DALMELIO.Core.Controls.MessageBox;

namespace DALMELIO.Core.Util
{
    public static class DialogHelper
    {

        public static void Loading(Action callback, string msg = "正在加载中,请稍候...")
        {
            GEB7ServiceManager.WorkBenchService.ModelWorkbenchPad = new Loading(callback, msg);
        }
    }
}
