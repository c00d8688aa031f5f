/*
 * Runs a command line through a hidden cmd.exe, or starts a named program, by writing text to the
 * child's redirected standard input. CmdHelper.Run makes a fresh Command for each call, and
 * RunProgram builds its own Process, so each run uses a new Process object. Neither method waits
 * for the child or reads its output.
 */
using System.Diagnostics;

namespace DALMELIO.Core.Util
{
    class Command
    {
        private Process proc;

        public Command()
        {
            proc = new Process();
        }

        public void RunCmd(string cmd)
        {
            // 设置启动动作
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.FileName = "cmd.exe";
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.RedirectStandardInput = true;
            proc.StartInfo.RedirectStandardOutput = true;
            //启动
            proc.Start();
            //向cmd窗口发送输入信息
            proc.StandardInput.WriteLine(cmd);
            // Close releases this object's hold on the process once the line is written; it
            // neither waits for nor ends the child.
            proc.Close();
        }

        public void RunProgram(string programName, string cmd)
        {
            // 设置启动动作
            Process proc = new Process();
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.FileName = programName;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.RedirectStandardInput = true;
            proc.StartInfo.RedirectStandardOutput = true;
            //启动
            proc.Start();
            // An empty cmd, as the one-argument overload passes, starts the program without
            // writing any input.
            if (cmd.Length > 0)
            {
                //向cmd窗口发送输入信息
                proc.StandardInput.WriteLine(cmd);
            }
            proc.Close();
        }

        public void RunProgram(string programName)
        {
            RunProgram(programName, "");
        }
    }

    public class CmdHelper
    {
        public static void Run(string cmdStr)
        {
            Command mm_cmd = new Command();
            mm_cmd.RunCmd(cmdStr);
        }
    }
}
