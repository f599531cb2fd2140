/*
 * Holds a controller status snapshot and a byte-packed acknowledgement layout; the status carries
 * IndexCmd and CmdOK in the same types that GetNowPullCmd takes.
 */
using System;
using System.Runtime.InteropServices;

namespace TcpClass.Controller;

public struct RAcsStatus
{
    public DateTime Datetime;
    public string SerialNo;
    public byte DoorStatus;
    public ushort Input;
    public bool Online;

    public byte TModel;
    public byte SystemOption;
    public byte CardNumInPack;
    public string Version;
    public string OEMCode;


    public uint IndexCmd;
    public byte CmdOK;
}


/// <summary>
/// Pack = 1 removes padding, so the marshaled layout is five bytes, three ushorts, a uint and 100
/// PCCmd bytes: 5+6+4+100 = 115 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RTCPStatusAck
{
    public byte stx;
    public byte temp;
    public byte cmd;
    public byte addr;
    public byte door;
    public ushort len;
    public ushort OEM;
    public ushort Nc;
    public uint IndexCmd;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
    public byte[] PCCmd;
}
