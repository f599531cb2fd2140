/*
 * Builds the current pull-command bytes for a controller serial number and can update IndexCmd
 * through its ref parameter.
 */
namespace TcpClass.Controller;

public interface IPullTCPCommand
{
    byte[] GetNowPullCmd(string SerialNo, ref uint IndexCmd, byte CmdOK);
}
