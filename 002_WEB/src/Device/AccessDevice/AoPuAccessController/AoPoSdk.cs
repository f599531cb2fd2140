using log4net;
using System;
using 隧道施工人员安全管理系统_WEB_.Data;
using TcpClass.Controller;
using TcpClass.Model;

namespace 隧道施工人员安全管理系统_WEB_.Device.AccessDevice.AoPuAccessController
{
  public class AoPoSdk
  {
    private TTCPController TCPClientWorker;
    private TTCPPullCommand PullTCPCmd;

    public string Ip { get; set; }
    private int Port { get; set; }
    private string Host { get; set; }
    /// <summary>
    /// Serial number
    /// </summary>
    public string SerialNo { get; set; }

    private AccessDeviceDataInfo AccessDeviceDataInfo = new AccessDeviceDataInfo();
    /// <summary>
    /// Starts false, so a new instance counts as not connected until a connection event sets it.
    /// </summary>
    private bool ConnectFlag = false;

    public AoPoSdk(AccessDeviceDataInfo AccessDeviceDataInfos)
    {
    }

    public void Close()
    {
    }
    public void Start()
    { 
    
    }
    /// <summary>
    /// ErrMessage is assigned before any return so every exit leaves the out parameter set; it is
    /// empty on true.
    /// </summary>
    public bool AddCard(int index, string name,int cardno,out string ErrMessage)
    {
      ErrMessage = "";

      return true;
    }

    public bool RemoveAllCard(out string ErrMessage)
    {
      ErrMessage = "";

      return true;
    }
    private void EventSocketConnected(bool link)
    {
      
    }

    private void EventHandler(RAcsEvent Event, TTCPControllerBase Object)
    {
      
    }


    private string showResult(bool result, byte lasterror)
    {

      return "";
    }
  }
}
