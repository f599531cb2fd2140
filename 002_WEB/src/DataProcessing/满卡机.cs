using 隧道施工人员安全管理系统_WEB_.UserApplication;

namespace 隧道施工人员安全管理系统_WEB_.DataProcessing
{
    /// <summary>
    /// 餐卡机（满卡机）充值。The code names no meal-card machine, address or protocol, so no
    /// request is sent: the call is logged and reports failure (the caller logs "充值失败").
    /// </summary>
    public static class 满卡机
    {
        public static bool Recharge(string wno, int type)
        {
            LogHelper.Info($"餐卡机未接入 工号:{wno} type:{type}");
            return false;
        }
    }
}
