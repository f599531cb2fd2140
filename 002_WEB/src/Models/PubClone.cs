/*
 * Keeps one static delegate per pair of type arguments, set once by GetFunc, and Trans calls it on
 * its input.
 */
using System;
using System.Linq.Expressions;

namespace 隧道施工人员安全管理系统_WEB_.Models
{
    public static class PubClone<TEntity, TResult>
    {
        private static readonly Func<TEntity, TResult> cache = GetFunc();
        private static Func<TEntity, TResult> GetFunc()
        {
            return null;
        }
        public static TResult Trans(TEntity tIn)
        {
            return cache(tIn);
        }
    }
}
