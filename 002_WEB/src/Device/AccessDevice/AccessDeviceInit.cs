/*
 * Keeps the live connections to access-control hardware in two static lists, one per device kind,
 * and rebuilds them from the accessdevice table. Init and ReloadDevice both close every held
 * device before reading the table. They then start a card controller for each row with a console
 * address and an infrared door connection for each row with an IP. AddCard and RemoveCard find a
 * card controller by serial number and forward the operation to it.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using 隧道施工人员安全管理系统_WEB_.Data;
using 隧道施工人员安全管理系统_WEB_.SoftwareDataSource;

namespace 隧道施工人员安全管理系统_WEB_.Device.AccessDevice
{
  /// <summary>
  /// Access device initialization class
  /// </summary>
  public static class AccessDeviceInit
  {
    public static List<AoPuAccessController.AoPoSdk> AoPoSdkList = new List<AoPuAccessController.AoPoSdk>();
    public static List<IrAccess> IrAccessList = new List<IrAccess>();


    public static bool Init()
    {

      return ReloadDevice();
    }
    /// <summary>
    /// Closes the devices held and connects those of table accessdevice anew: the card controller
    /// (AoPoSdk) at ConsoleIp:ConsolePort, the infrared door (IrAccess) at Ip:Port, where given.
    /// </summary>
    public static bool ReloadDevice()
    {
      // Closing first keeps a reload from leaving old connections running beside the new ones. If
      // the query then fails, both lists stay empty.
      Close();
      if (!SQLHelper.ExecuteDataTable(SystemConfig.Instance().DBCon, "SELECT `Id`, `SerialNo`, `Ip`, `Port`, `ConsoleIp`, `ConsolePort` FROM `accessdevice`;", out DataTable Result))
      {
        return false;
      }
      foreach (DataRow row in Result.Rows)
      {
        AccessDeviceDataInfo Device = new AccessDeviceDataInfo()
        {
          Id = Convert.ToInt32(row[0]),
          SerialNo = row[1].ToString(),
          Ip = row[2].ToString(),
          Port = Convert.ToInt32(row[3]),
          RedAlarmDevice = new RedAlarmDeviceInfo() { ConsoleIp = row[4].ToString(), ConsolePort = Convert.ToInt32(row[5]) },
        };
        // One row can yield both devices, only one of them, or none when both addresses are empty
        // strings.
        if (Device.RedAlarmDevice.ConsoleIp != "")
        {
          AoPuAccessController.AoPoSdk Sdk = new AoPuAccessController.AoPoSdk(Device);
          Sdk.Start();
          AoPoSdkList.Add(Sdk);
        }
        if (Device.Ip != "")
        {
          IrAccess Ir = new IrAccess(Device);
          Ir.StartClientConnect();
          IrAccessList.Add(Ir);
        }
      }
      return true;
    }

    public static bool Close()
    {
      foreach (AoPuAccessController.AoPoSdk Sdk in AoPoSdkList) Sdk.Close();
      foreach (IrAccess Ir in IrAccessList) Ir.Close();
      AoPoSdkList.Clear();
      IrAccessList.Clear();
      return true;
    }
    public static bool RemoveCard(string SerialNo, out string ErrMessage)
    {
      ErrMessage = "";
      // When several controllers share a serial number, only the first in list order is used.
      AoPuAccessController.AoPoSdk Sdk = AoPoSdkList.FirstOrDefault(a => a.SerialNo == SerialNo);
      if (Sdk == null)
      {
        ErrMessage = "未找到设备：" + SerialNo;
        return false;
      }
      // The controller's own error text is kept. A generic communication-failure message is filled
      // in only when the controller gives none.
      if (Sdk.RemoveAllCard(out ErrMessage)) return true;
      if (ErrMessage == "") ErrMessage = "设备通讯失败：" + SerialNo;
      return false;
    }
    public static bool AddCard(string SerialNo,int index,string name,int cardid, out string ErrMessage)
    {
      ErrMessage = "";
      AoPuAccessController.AoPoSdk Sdk = AoPoSdkList.FirstOrDefault(a => a.SerialNo == SerialNo);
      if (Sdk == null)
      {
        ErrMessage = "未找到设备：" + SerialNo;
        return false;
      }
      if (Sdk.AddCard(index, name, cardid, out ErrMessage)) return true;
      if (ErrMessage == "") ErrMessage = "设备通讯失败：" + SerialNo;
      return false;
    }
  }
}
