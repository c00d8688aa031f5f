using System;

namespace DALMELIO.Core
{
    /// <summary>
    /// 资源文件加载等具备长时间的执行，执行此类，可以提升用户体验
    /// </summary>
    public delegate void LoadingDelegate(Action callback, string mes);

    public delegate void ShutDown();

    public delegate void InitFinished();

    /// <summary>
    /// 标段的枚举
    /// </summary>
    public enum SlnEnum
    {
        /// <summary>
        /// 招标
        /// </summary>
        招标 = 0,
        /// <summary>
        /// 投标
        /// </summary>
        投标,
        // The members below are the names other programs and add-ins use for solution types.
        AnswerFile,
        /// <summary>
        /// Numbering continues from 投标 (1): AnswerFile is 2, APP 3. Inserting members shifts later
        /// values.
        /// </summary>
        APP,
        Develop,
        New
    }
}
