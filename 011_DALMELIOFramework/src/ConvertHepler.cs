/*
 * Copies an object of type TIn into a new TOut by assigning each writable TOut property from the
 * TIn property of the same name. GetFunc builds the lambda p => new TOut { X = p.X, ... } once per
 * type pair, so Convert is only a cached delegate call.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Reflection;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 使用Expression表达式树创建委托，然后缓存加速对象的转换
    /// </summary>
    /// <typeparam name="TIn"></typeparam>
    /// <typeparam name="TOut"></typeparam>
    internal static class ConvertHepler<TIn, TOut>
    {
        /// <summary>
        /// Runs once per closed TIn/TOut pair, on first use; if GetFunc throws, the type
        /// initializer fails and every later use of that pair throws too.
        /// </summary>
        private static readonly Func<TIn, TOut> cache = GetFunc();

        private static Func<TIn, TOut> GetFunc()
        {
            ParameterExpression parameterExpression = Expression.Parameter(typeof(TIn), "p");
            List<MemberBinding> memberBindingList = new List<MemberBinding>();

            foreach (var item in typeof(TOut).GetProperties())
            {
                if (!item.CanWrite)
                    continue;
                // Each writable TOut property needs a readable TIn property with the same name and
                // an assignable type, or building the expression throws.
                MemberExpression property = Expression.Property(parameterExpression, typeof(TIn).GetProperty(item.Name));//new
                MemberBinding memberBinding = Expression.Bind(item, property);//new
                memberBindingList.Add(memberBinding);
            }


            MemberInitExpression memberInitExpression = Expression.MemberInit(Expression.New(typeof(TOut)), memberBindingList.ToArray());//member init  
            Expression<Func<TIn, TOut>> lambda = Expression.Lambda<Func<TIn, TOut>>(memberInitExpression, new ParameterExpression[] { parameterExpression });
            return lambda.Compile();
        }

        public static TOut Convert(TIn tIn)
        {
            return cache(tIn);
        }
    }
}
