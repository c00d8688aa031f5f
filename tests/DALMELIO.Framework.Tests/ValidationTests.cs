using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace DALMELIO.Framework.Tests
{
    // The auto-save interval of the settings page is checked by its [IntegerNum], [Compare] and [Required]
    // attributes, run in Order by NotifyModel. (The page model itself reads system.ini through ServiceManager, whose
    // static Window property cannot load under Mono, so its attributes are run on a plain model here.)
    public class ValidationTests
    {
        class Setting : NotifyModel
        {
            public string 自动保存间隔时间 { get; set; }
        }

        static readonly List<ValidatorAttribute> Validators = typeof(SystemSettingPageModel).GetProperty("自动保存间隔时间")
            .GetCustomAttributes<ValidatorAttribute>(true).OrderBy(v => v.Order).ToList();

        [Theory]
        [InlineData("5", "")]
        [InlineData("9999", "")]
        [InlineData("", "不能为空，请输入")]
        [InlineData("0", "请输入不小于1的数字")]
        [InlineData("10000", "请输入不大于9999的数字")]
        [InlineData("05", "请输入正确数字格式")]
        [InlineData("1.5", "请输入符合要求的整数")]
        public void AutoSaveInterval(string value, string message)
        {
            Assert.Equal(3, Validators.Count);
            var model = new Setting { 自动保存间隔时间 = value };
            Assert.Equal(message, model.ValidateByValidators("自动保存间隔时间", Validators));
        }
    }
}
