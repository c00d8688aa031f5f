/*
 * Bindable view of one update package. It copies the version, notes and must flag from an
 * UpdatePackage into properties, and keeps the package and its service for later use. Each setter
 * returns early when the value is unchanged: strings by ordinal comparison, references by
 * object.Equals. Only otherwise does it store the value and call RaisePropertyChanged with the
 * property's own name.
 */
using System;
using System.Diagnostics;

namespace DALMELIO.Framework {
    public class PackageItem : NotifyModel {
        /// <summary> 是否框架包 </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean _是否框架包;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean _是否可选;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Boolean _选择状态;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private String _版本号;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private String _更新内容;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private String _updatemark;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private IGeb7UpdateService _service;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private UpdatePackage _package;
        
        public Boolean 是否框架包 {
            get { return this._是否框架包; }
            set {
                if (this._是否框架包 == value) { return; }
                this._是否框架包 = value;
                this.RaisePropertyChanged("是否框架包");
            }
            
        }
        public Boolean 是否可选 {
            get { return this._是否可选; }
            set {
                if (this._是否可选 == value) { return; }
                this._是否可选 = value;
                this.RaisePropertyChanged("是否可选");
            }
            
        }
        public Boolean 选择状态 {
            get { return this._选择状态; }
            set {
                if (this._选择状态 == value) { return; }
                this._选择状态 = value;
                this.RaisePropertyChanged("选择状态");
            }
            
        }
        public String 版本号 {
            get { return this._版本号; }
            set {
                // With ordinal comparison, values that differ only in letter case still count as a
                // change and trigger a notification.
                if (String.Equals(this._版本号, value, StringComparison.Ordinal)) { return; }
                this._版本号 = value;
                this.RaisePropertyChanged("版本号");
            }
            
        }
        public String 更新内容 {
            get { return this._更新内容; }
            set {
                if (String.Equals(this._更新内容, value, StringComparison.Ordinal)) { return; }
                this._更新内容 = value;
                this.RaisePropertyChanged("更新内容");
            }
            
        }
        public String UpdateMark {
            get { return this._updatemark; }
            set {
                if (String.Equals(this._updatemark, value, StringComparison.Ordinal))  { return;}
                this._updatemark = value;
                this.RaisePropertyChanged("UpdateMark");
            }
        }
        
        /// <summary>
        /// Reference-type properties compare with object.Equals, so assigning the same instance
        /// again does nothing.
        /// </summary>
        public IGeb7UpdateService Service {
            get { return _service; }
            set {
                if (object.Equals(this._service, value)) { return; }
                this._service = value;
                this.RaisePropertyChanged("Service");
            }   
        }

        public UpdatePackage Package {
            get { return _package; }
            set {
                if (object.Equals(this._package, value)) { return; }
                this._package = value;
                this.RaisePropertyChanged("Package");
            }
        }

        /// <summary>
        /// The constructor goes through the setters, so fields are filled the same way as later
        /// edits. A package marked must comes out not optional, and every new item starts selected
        /// whether or not it is optional. pkg must not be null, since pkg.must is read before
        /// anything else.
        /// </summary>
        public PackageItem(String mark, UpdatePackage pkg, IGeb7UpdateService service, Boolean isframework) {
            this.是否框架包 = isframework;
            this.是否可选 = !pkg.must;
            this.选择状态 = true;
            this.版本号 = pkg.vers;
            this.更新内容 = pkg.note;
            this.Package = pkg;
            this.Service = service;
            this.UpdateMark = mark;
        }

    }
}
