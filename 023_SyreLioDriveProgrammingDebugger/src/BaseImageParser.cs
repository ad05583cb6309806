/*
 * Opens a compiled program image together with its debug file and leaves the symbol lookups to
 * derived parsers. Init builds the debug-file path from the image path, requires that file to
 * exist and opens both files for reading. The streams stay open in protected fields for the
 * derived lookup methods. ImgClear closes them and deletes both files from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyreLio.Core.Base.Strings;

namespace SyreLio.DriveProgramming.Debugger
{
    public abstract class BaseImageParser : IImageParser
    {
        #region IImageParser Members

        /// <summary>
        /// Location of image file
        /// </summary>
        string _image;
        public string ImageFile
        {
            get
            {
                return this._image;
            }
            set
            {
                this._image = value;
            }
        }

        /// <summary>
        /// Location of the debug file, supplied with the image file
        /// </summary>
        string _pdbPath;
        public string ImageDebugFile
        {
            get
            {
                return this._pdbPath;
            }
        }
        protected FileStream _imageFile;
        protected FileStream _pdbFile;

        /// <summary>
        /// Returns false for a null or empty ImageFile, for a missing debug file, or when either
        /// file cannot be opened; a debug file that exists but fails to open still leaves the image
        /// stream open.
        /// </summary>
        public virtual bool Init()
        {
            if ((_image == null) || (_image.Length == 0))
                return false;

            string fileName = Path.GetFileNameWithoutExtension(_image);
            string directoryName = Path.GetDirectoryName(_image);
            // Replaces the extension with ".pdb" in the same folder, so "dir/prog.img" gives
            // "dir/prog.pdb".
            _pdbPath = Path.Combine(directoryName, fileName + ".pdb");

            if (!System.IO.File.Exists(_pdbPath))
                return false;
            try
            {
                _imageFile = System.IO.File.OpenRead(_image);
            }
            catch
            {
                _imageFile = null;
                return false;
            }

            try
            {
                _pdbFile = System.IO.File.OpenRead(_pdbPath);
            }
            catch
            {
                _pdbFile = null;
                return false;
            }
            return true;
        }
        public abstract bool ImgIsItGlobalVariable(string VarName, out short shType);
        public abstract bool GetGlobalVariableList(ref List<String> globalVars);
        public abstract int ImgGetAddrLocalVar(string Name, int funcIndex);
        public abstract int ImgGetActualLine(uint ln);
        public abstract bool GetVarDescription( string szVarName, out short pContext, out short pArrLen, out short pDataAdr, out short pType);

        /// <summary>
        /// Deletes each file only if its stream was opened, and returns false on any exception,
        /// such as a file that is in use.
        /// </summary>
        public virtual bool ImgClear()
        {
            try
            {
                if (_imageFile != null)
                {
                    _imageFile.Close();
                    File.Delete(_image);
                }
                if (_pdbFile != null)
                {
                    _pdbFile.Close();
                    File.Delete(_pdbPath);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
