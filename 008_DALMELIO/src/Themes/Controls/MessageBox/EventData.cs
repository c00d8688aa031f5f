/*
 * Event arguments that carry a WinForms DialogResult, which message controls pass when a button
 * closes them.
 */
using System;

namespace DALMELIO.Themes.Controls.MessageBox
{
    public class EventData : EventArgs
    {
        public System.Windows.Forms.DialogResult result;

        public EventData(System.Windows.Forms.DialogResult _result)
        {
            result = _result;
        }
    }
}
