/*
 * Stores named commands in a dictionary and registers one at construction. That command is keyed
 * "签章": it creates a SignaturePad and makes it the active workbench pad, and it is enabled only
 * while the workbench's ErrorCout is 0. A static helper walks an XML node tree for visible "Node"
 * elements and reports through a shared static flag.
 */
using DALMELIO.Core.Commanding;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Xml;
using DALMELIO.Core;
using DALMELIO.Core.ViewModels;
using DALMELIO.Signature.WorkPad;
namespace DALMELIO.Signature
{
    public class Commands
    {

        /// <summary>
        /// Returns null instead of throwing when the name is not registered.
        /// </summary>
        public ICommand GetCommand(string name)
        {
            if (dict.ContainsKey(name))
                return dict[name];
            return null;
        }

        public void AddCommand(string name, ICommand command)
        {
            // Dictionary.Add throws ArgumentException on a duplicate name, so each name can be
            // registered only once.
            dict.Add(name, command);
        }

        public Dictionary<string, ICommand> dict = new Dictionary<string, ICommand>();
        public Commands()
        {
            AddCommand("签章", new RelayCommand(delegate(object sender)
            {
                try
                {
                    var ui = new DALMELIO.Signature.WorkPad.SignaturePad();
                    DALMELIO.Core.GEB7ServiceManager.WorkBenchService.ActiveWorkbenchPad = ui;

                }
                catch (Exception ex)
                {

                    // Any failure while creating or activating the pad is written to the console
                    // and swallowed.
                    Console.WriteLine(ex.Message + "     " + ex.InnerException);
                }
            }, () => { return DALMELIO.Core.GEB7ServiceManager.WorkBenchService.ErrorCout == 0; }));
        }
        private static bool flagImported = true;
        private static bool isImported(XmlNodeList xmlList)
        {
            for (var i = 0; i < xmlList.Count; i++)
            {
                if (!flagImported) return flagImported;
                var node = (XmlElement)xmlList[i];
                if (node.Name == "Node")
                {
                    if (node.GetAttribute("IsVisible").ToSafeBoolean(false))
                    {
                        // A visible node fails when Value is non-empty and IsImported is not true;
                        // a missing or unparsable attribute reads as false through
                        // ToSafeBoolean(false).
                        if (!node.GetAttribute("IsImported").ToSafeBoolean(false) && !string.IsNullOrEmpty(node.GetAttribute("Value")))
                        {
                            flagImported = false;
                            return flagImported;
                        }
                        else if (xmlList[i].ChildNodes.Count > 0)
                        {
                            // The recursive return value is dropped; a failure found deeper in the
                            // tree shows through flagImported, which the next loop iteration
                            // checks.
                            isImported(xmlList[i].ChildNodes);
                        }
                    }
                }

            }
            return flagImported;
        }
    }

}
