/*
 * Makes random positive int keys from a cryptographic generator; uniqueness rests on chance alone.
 */
using System;
using System.Security.Cryptography;

namespace 隧道施工人员安全管理系统_WEB_.SoftwareDataSource
{
    /// <summary>
    /// 生成新记录的主键 (表中不用自增列)
    /// </summary>
    public static class UniqueGenerator
    {
        private static readonly RandomNumberGenerator Rng = RandomNumberGenerator.Create();

        /// <summary>
        /// 随机正整数 (1 .. int.MaxValue)
        /// </summary>
        public static int GenerateUniqueIntId()
        {
            byte[] bytes = new byte[4];
            lock (Rng)
            {
                Rng.GetBytes(bytes);
            }
            // The mask clears the sign bit, the modulo turns int.MaxValue into 0, and +1 gives
            // 1..int.MaxValue; bytes FF FF FF FF give 1.
            return (BitConverter.ToInt32(bytes, 0) & int.MaxValue) % int.MaxValue + 1;
        }
    }
}
