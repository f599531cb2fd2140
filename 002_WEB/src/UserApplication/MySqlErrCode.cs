/*
 * Turns a MySQL error number into a message for the user from a fixed table. 1062 is MySQL's
 * duplicate-entry error and 1452 its failed foreign-key check; any other code gives an empty
 * string.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace 隧道施工人员安全管理系统_WEB_.UserApplication
{
    public static class MySqlErrCode
    {
        private static Dictionary<int, string> CodeMessage = new()
        {
            { 1042,"发生错误,请查看错误日志文件" },
            { 1062,"数据已存在" },
            //子表无法插入
            { 1452,"无效的值" }
        };

        /// <summary>
        /// 查询错误码
        /// </summary>
        /// <param name="Code"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Query(int Code)
        {
            if (CodeMessage.TryGetValue(Code, out string msg))
            {
                return msg;
            }
            return "";
        }
    }
}
