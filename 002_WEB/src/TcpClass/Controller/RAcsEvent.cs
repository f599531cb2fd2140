/*
 * Plain value struct holding one access-control event: time, controller serial number, door,
 * reader, event type and card index.
 */
using System;

namespace TcpClass.Controller;

public struct RAcsEvent
{
    public byte EType;
    public DateTime Datetime;
    public string SerialNo;
    public byte DoorStatus;
    public bool Online;

    public byte Reader;
    public byte Door;
    public byte EventType;

    public ushort CardIndex;


    public byte AntiPassBackValue;

    public uint Value;
}
