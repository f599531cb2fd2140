/*
 * Pairs a request id with a StepDeviceDataInfo record; Data defaults to null.
 */
namespace 隧道施工人员安全管理系统_WEB_.Data
{
    public class VirtualStepDeviceData
    {
        public int RequestId { get; set; }
        public StepDeviceDataInfo Data { get; set; }


    }
}
