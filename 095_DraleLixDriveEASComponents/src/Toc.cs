using System;
using System.Runtime.InteropServices;

namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Table of contents at the start of a Gold drive's personality flash (0x010000): absolute
    /// start address and length of each text section (version.h, MenemTab.h, OpCod.h, Sys_Funcs.h,
    /// Flags.h, ...), of each binary section, and of the user program partition. A length of 0 or
    /// 0xFFFF marks an absent section.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NG_TOC
    {
        public UInt32 startOFtext1;
        public UInt16 lenOFtext1;
        public UInt32 startOFtext2;
        public UInt16 lenOFtext2;
        public UInt32 startOFtext3;
        public UInt16 lenOFtext3;
        public UInt32 startOFtext4;
        public UInt16 lenOFtext4;
        public UInt32 startOFtext5;
        public UInt16 lenOFtext5;
        public UInt32 startOFtext6;
        public UInt16 lenOFtext6;
        public UInt32 startOFtext7;
        public UInt16 lenOFtext7;
        public UInt32 startOFtext8;
        public UInt16 lenOFtext8;
        public UInt32 startOFtext9;
        public UInt16 lenOFtext9;
        public UInt32 startOFtext10;
        public UInt16 lenOFtext10;
        public UInt32 startOFtext11;
        public UInt16 lenOFtext11;
        public UInt32 startOFtext12;
        public UInt16 lenOFtext12;
        public UInt32 startOFtext13;
        public UInt16 lenOFtext13;
        public UInt32 startOFtext14;
        public UInt16 lenOFtext14;
        public UInt32 startOFtext15;
        public UInt16 lenOFtext15;
        public UInt32 startBinar1;
        public UInt16 lenBinar1;
        public UInt32 startBinar2;
        public UInt16 lenBinar2;
        public UInt32 startBinar3;
        public UInt16 lenBinar3;
        public UInt32 startBinar4;
        public UInt16 lenBinar4;
        public UInt32 startBinar5;
        public UInt16 lenBinar5;
        public UInt32 startBinar6;
        public UInt16 lenBinar6;
        public UInt32 startBinar7;
        public UInt16 lenBinar7;
        public UInt32 startBinar8;
        public UInt16 lenBinar8;
        public UInt32 startBinar9;
        public UInt16 lenBinar9;
        public UInt32 startBinar10;
        public UInt16 lenBinar10;
        public UInt32 startUserProgPart;
        public UInt32 maxLenUserProgPart;
    }

    /// <summary>
    /// Table of contents of a PlatDrive upload (the first 64 bytes): size of the file that follows
    /// and its CRC.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct PlatDrive_TOC
    {
        public UInt32 fileSize;
        public UInt16 fileCrc;
    }
}
