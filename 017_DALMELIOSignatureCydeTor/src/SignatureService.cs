/*
 * Exposes SignBrowser to a host through framework interfaces, marshalling most calls onto the
 * form's UI thread with Invoke. BindWindow places the form inside the host's window and makes it
 * visible. Every call works on one shared form, so the opened document, signing mode and current
 * file path carry over from one call to the next.
 */
using System;

namespace DALMELIO.Signature.CydeTor
{
    public class SignatureService : DALMELIO.Framework.ISignDocument, DALMELIO.Framework.IProcessDocument, DALMELIO.Framework.IRegionService
    {
        /// <summary>
        /// 父句柄
        /// </summary>
        public IntPtr ParentHandle
        {
            set;
            get;
        }

        SignBrowser frm = new SignBrowser();
        public SignatureService()
        {
            // Showing at zero opacity and hiding at once creates the window handle that Invoke and
            // BindWindow need, without the form appearing.
            frm.Opacity = 0;
            frm.Show();
            frm.Hide();
        }

        public bool InitService()
        {
            return true;
        }

        public long BindWindow(long handle, int width, int height)
        {
            frm.Invoke(new System.Windows.Forms.MethodInvoker(() =>
            {

                // Reparents the form into the host window and fills it from the top-left before
                // making it visible; the form's own handle is returned.
                DALMELIO.Framework.WinAPIHelper.SetParent(frm.Handle, new IntPtr(handle));
                DALMELIO.Framework.WinAPIHelper.MoveWindow(frm.Handle, 0, 0, width, height - 0,false);
                frm.Opacity = 1;
                frm.Show();

            }));
            return frm.Handle.ToInt64();
        }

        public void ChangSize(int width, int height)
        {
            // Runs on the caller's thread, unlike the other calls, which go through Invoke.
            DALMELIO.Framework.WinAPIHelper.MoveWindow(frm.Handle, 0, 0, width, height, false);
        }

        public void Open(string path, bool sign,bool bookmark)
        {
            frm.Invoke(new System.Windows.Forms.MethodInvoker(() =>
            {
                frm.OpenFile(path, sign, bookmark);
            }));
        }

        public void Print()
        {
            frm.Invoke(new System.Windows.Forms.MethodInvoker(() =>
            {
                frm.Print();
            }));
        }

        public int GetSealCount(string file)
        {

            int ret = 0;
            frm.Invoke(new System.Windows.Forms.MethodInvoker(() =>
            {
                // Opening here replaces the shown document and turns signing mode off, so a later
                // Save writes nothing until Open is called again with sign set.
                frm.OpenFile(file, false,false);
                // Invoke waits for the delegate to finish, so ret holds the count when it is
                // returned.
                ret = frm.GetSealCount();
            }));
            return ret;
        }

        public void Save()
        {
            frm.Invoke(new System.Windows.Forms.MethodInvoker(() =>
            {
                frm.Save();
            }));
        }

        public void Close()
        {
            frm.Invoke(new System.Windows.Forms.MethodInvoker(() =>
            {
                frm.CloseFile();
            }));
        }
    }
}
