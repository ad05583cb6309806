/*
 * Reads the program image named by ImageFile to answer symbol queries: whether a name is a global
 * variable, local variable addresses, source-line mapping, variable descriptions and the list of
 * global variables.
 */
using System;
using System.Collections.Generic;

namespace SyreLio.DriveProgramming.Debugger
{
    public interface IImageParser 
    {
        string ImageFile { get; set; }
        string ImageDebugFile { get; }
        bool Init();

        bool ImgIsItGlobalVariable(string VarName, out short shType);
        int ImgGetAddrLocalVar(string Name, int funcIndex);

        int ImgGetActualLine(UInt32 ln);

        bool GetVarDescription(string szVarName, out short pContext, out short pArrLen, out short pDataAdr, out short pType);
        bool ImgClear();
        bool GetGlobalVariableList(ref List<string> globalVars);
    }
}
