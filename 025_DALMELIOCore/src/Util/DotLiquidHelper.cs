/*
 * Renders a Liquid template file against a ViewModel with DotLiquid. Run wraps the model in
 * DataModelWrap, registers that wrapper type and the custom GetValue tag, then parses the file and
 * renders it with a hash built from the wrapper's properties. The GetValue tag writes whatever
 * GetValue returns on the object it finds, either a named context variable or the Model entry of
 * the first environment.
 */
using DotLiquid;
using DotLiquid.Util;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Core.Util
{
    public static class DotLiquidHelper
    {
        public static class TextFilter
        {
            public static string Textilize(string input)
            {
                return "ff" + input;
            }
        }

        public class GetValue : Tag
        {
            public override void Initialize(string tagName, string markup, List<string> tokens)
            {
                // Markup like "name in list" sets the variable to name and the collection to list;
                // the first part allows word characters, '|' and '/'. Any other markup becomes the
                // variable name with no collection.
                var match = Syntax.Match(markup);
                if (match.Success)
                {
                    _variableName = match.Groups[1].Value;
                    _collectionName = match.Groups[2].Value;
                }
                else
                {
                    _variableName = markup;
                }


                base.Initialize(tagName, markup, tokens);
            }

            public override void Render(Context context, TextWriter result)
            {
                // The context lookup runs even when the collection name is empty, and that case
                // then uses the first environment's Model entry instead. The call on the result is
                // dynamic, so an object without GetValue fails at render time.
                dynamic first = context[_collectionName, true];
                if (string.IsNullOrEmpty(_collectionName))
                {
                    first = context.Environments.First()["Model"];
                }

                result.Write(first.GetValue(_variableName));
            }
            private static readonly Regex Syntax = R.B(R.Q("([\\w|/]+)\\s+in\\s+({0}+)\\s*?"), Liquid.QuotedFragment);

            private string _variableName;

            private string _collectionName;
        }

        public class DataModelWrap<T> where T : class
        {
            private T model;
            public T Model => model;

            public object GetValue(string item)
            {
                return string.Empty;
            }

            public DataModelWrap(T obj)
            {
                model = obj;
            }
        }


        /// <summary>
        /// 执行Liquid模板
        /// </summary>
        public static string Run(string filePath, ViewModel model)
        {
            Template.RegisterSafeType(typeof(DataModelWrap<ViewModel>), new string[0]);

            // 注册自定义Tag
            Template.RegisterTag<GetValue>("GetValue");

            var wrap = new DataModelWrap<ViewModel>(model);
            return Template.Parse(File.ReadAllText(filePath)).Render(Hash.FromAnonymousObject(wrap));
        }



    }
}
