using log4net;
using System.Collections.Generic;

namespace 隧道施工人员安全管理系统_WEB_.Device.AccessDevice
{
  /// <summary>
  /// Access device initialization class
  /// </summary>
  public static class AccessDeviceInit
  {
    /// <summary>
    /// List&lt;T&gt; is not synchronised, so Init, ReloadDevice and Close must not run against
    /// these lists at the same time.
    /// </summary>
    public static List<AoPuAccessController.AoPoSdk> AoPoSdkList = new List<AoPuAccessController.AoPoSdk>();
    public static List<IrAccess> IrAccessList = new List<IrAccess>();


    public static bool Init()
    {

      return true;
    }
    public static bool ReloadDevice()
    {
      return true;
    }

    public static bool Close()
    {

      return true;
    }
    /// <summary>
    /// ErrMessage is assigned on every path so the out parameter is always set; it is empty
    /// whenever true is returned.
    /// </summary>
    public static bool RemoveCard(string SerialNo, out string ErrMessage)
    {
      ErrMessage = "";
      return true;
    }
    public static bool AddCard(string SerialNo,int index,string name,int cardid, out string ErrMessage)
    {
      ErrMessage = "";
      return true;
    }
  }
}
