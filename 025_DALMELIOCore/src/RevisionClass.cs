//------------------------------------------------------------------------------
// <自动生成>
//     此代码由工具生成。单击“运行自定义工具”可重新生成。可选择此文件并单击“运行
//     自定义工具”，也可以重建项目来生成此代码。
// </自动生成>
//------------------------------------------------------------------------------

public static class RevisionClass {
    
    /// <summary>
    /// Version constants kept as strings. FullVersion matches Major.Minor, then PreBuild followed
    /// by Build, then Revision: 7, 7, "1"+"029" and 205 give "7.7.1029.205". Product adds
    /// VersionName and BuildTime.
    /// </summary>
    public const string Major = "7";
    
    public const string Minor = "7";
    
    public const string PreBuild = "1";
    
    public const string VersionName = "Beta";
    
    public const string FullVersion = "7.7.1029.205";
    
    public const string Product = "7.7.1029 Beta_20251020";
    
    public const string Build = "029";
    
    public const string Revision = "205";
    
    public const string BuildTime = "20251020";
}
