/*
 * Declares two native entry points of ScopeWrapper.dll for SDV files. GetSizeSDV reports through
 * its ref parameters the same three maxima that LoadSDV takes. LoadSDV fills caller-allocated
 * arrays in place and returns a size and an error code by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class ScopeWrapper
    {
        /// <summary>
        /// File names are passed as char arrays, with their length in nameSize.
        /// </summary>
        [DllImport("ScopeWrapper.dll", EntryPoint = "GetSizeSDV")]
        public static extern void GetSizeSDV([In, MarshalAs(UnmanagedType.LPArray)] char[] fileName, int nameSize,
            ref int maxVectors, ref int maxVectorSize, ref int maxVectorName);

        [DllImport("ScopeWrapper.dll", EntryPoint = "LoadSDV")]
        public static extern void LoadSDV([In, MarshalAs(UnmanagedType.LPArray)] char[] fileName, int nameSize,
            ref int maxVectors, ref int maxVectorSize, ref int maxVectorName,
            [In, Out, MarshalAs(UnmanagedType.LPArray)] int[] numVectors,
            [In, Out, MarshalAs(UnmanagedType.LPArray)] double[] data,
            [In, Out, MarshalAs(UnmanagedType.LPArray)] int[] sizes,
            [In, Out, MarshalAs(UnmanagedType.LPArray)] char[] names,
            [In, Out, MarshalAs(UnmanagedType.LPArray)] char[] chstr, ref int chstrSize, ref int errorCode);
        
    }

}
