/*
 * Reads an entire file into Data as raw bytes; Read returns true on success, or false with the
 * exception's message in error.
 */
using System;
using System.IO;

namespace DraleLix.Drive.EASComponents
{
   internal class FileWithoutFormatReader
   {
       internal byte[] Data { get; set; }

       internal bool Read(string path, out string error)
       {
           try
           {
               Data = File.ReadAllBytes(path);
               error = null;
               return true;
           }
           catch (Exception ex)
           {
               error = ex.Message;
               return false;
           }
       }
   }
}
