/*
 * Execute gets a handler from Provider for the given name and model and returns its ConvertToModel
 * result, with msg passed by reference; Provider must be set first.
 */
using System.Xml.Serialization;
using DALMELIO.Core.ViewModels;
using ICSharpCode.Core;
using DALMELIO.Core.Util;

namespace DALMELIO.Core.XSD {
    public class XSDManger {

        public IXSDHandleProvider Provider { get; set; }

        public string Execute(string name,BaseDataModel model,ref string msg) {
            var handler= Provider.CreateHandler(name,model);
            return handler.ConvertToModel(ref msg);
        }

    }
}
