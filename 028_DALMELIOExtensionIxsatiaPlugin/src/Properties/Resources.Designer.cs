namespace DALMELIO.Extension.Ixsatia.Plugin.Properties {

    /// <summary>
    ///   强类型资源类: the images of Resources.resx.
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DALMELIO.Extension.Ixsatia.Plugin.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   扫码成功后盖在二维码上的图片。
        /// </summary>
        internal static global::System.Drawing.Bitmap 扫描成功 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("扫描成功")));
            }
        }
    }
}
