/*
 * Names the channel a drive command comes from, with All as zero.
 */
using System;

[Flags]
public enum DriveCommandSource
{
    All = 0,
    RS232 = 1,
    USB = 2,
    TCP = 3,
    EoE = 4,
    CoE = 5,
    CANopen= 6,
    Program = 7
}
