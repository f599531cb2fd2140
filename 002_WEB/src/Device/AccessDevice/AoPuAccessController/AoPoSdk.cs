/*
 * Holds one card access controller's address and serial number, and forwards Start and Close to
 * its TCPClientWorker. EventSocketConnected mirrors the link state in ConnectFlag. showResult
 * turns a result and a code into text; for example, false and 3 give "失败，返回码 3".
 */
using log4net;
using System;
using 隧道施工人员安全管理系统_WEB_.Data;
using TcpClass.Controller;

namespace 隧道施工人员安全管理系统_WEB_.Device.AccessDevice.AoPuAccessController
{
  public partial class AoPoSdk
  {
    public string Ip { get; set; }
    private int Port { get; set; }
    private string Host { get; set; }
    /// <summary>
    /// Serial number
    /// </summary>
    public string SerialNo { get; set; }

    public void Close()
    {
      TCPClientWorker.Close();
    }
    public void Start()
    { 
      TCPClientWorker.Start();
    }
    private void EventSocketConnected(bool link)
    {
      ConnectFlag = link;
    }

    private void EventHandler(RAcsEvent Event, TTCPControllerBase Object)
    {
      
    }


    private string showResult(bool result, byte lasterror)
    {

      return (result ? "成功" : "失败") + "，返回码 " + lasterror;
    }
  }
}
