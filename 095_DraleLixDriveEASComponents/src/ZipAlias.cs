// PersonalityWriter reads zipped personality sections through ZIP.Zip.*: the served SharpZipLib.
global using ZIP = ICSharpCode.SharpZipLib;
