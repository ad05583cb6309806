/*
 * Reads catalog data from DBReg into managed objects in caller-supplied ArrayLists: function
 * blocks with their pins, I/O libraries, I/O boards with groups and channels, profiles, types,
 * IODs and ASi profiles. Most readers follow one pattern: ask DBReg for a count, allocate a uint
 * array of that size, have DBReg fill it with IDs, then for each ID create an object, append it to
 * the list and fill its fields from returned string pointers via Marshal.PtrToStringAnsi. GetIOs,
 * GetProfiles and GetTypes first call GetLibs and repeat that pattern once per library name.
 * Blocks, IOs, profiles and types get their short and long comments from GetComment, which looks
 * them up by object name.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

namespace SyreLio.GmasIEC61131Programming.Wrappers.K5
{
	public class WrapDBReg
	{
		/// <summary>
		/// Builds one Block per ID selected by dwMask, with its input and output pins, comments,
		/// flags, properties, icon, constraints and any-types. The returned value is
		/// lstBlock.Count, so entries already in the list before the call are counted too.
		/// </summary>
		static public int GetBlocks(uint dwMask, ArrayList lstBlock)
		{
			uint dwNb = DBReg.GetNbBlock(dwMask);
			uint[] tab_u32_id = new uint[dwNb];
			int i = 0;

			// The id array is sized by the count for dwMask, and the same mask is passed here,
			// so the mask and the count stay in step.
			DBReg.GetBlocks(dwMask, tab_u32_id);

			for (i = 0; i < (int)dwNb; i++)
			{
				Block blkTemp = new Block();  // cree un objet a chaque tour de boucle
				lstBlock.Add(blkTemp);        //met cette page a chaque tour de boucle dans la liste

				uint u32ID = tab_u32_id[i];
				blkTemp.m_u32ID = u32ID;

                // Each block is appended to the list before its fields are set; since the list
                // holds the same reference, the later assignments still show up in lstBlock.
                IntPtr intPtrName = DBReg.GetBlockLibName(u32ID);
                blkTemp.m_sLibName = Marshal.PtrToStringAnsi(intPtrName);

                uint u32NbIn = 0, u32NbOut = 0;

                // One call writes the kind and library number straight into the block's fields
                // through ref, returns the name pointer, and yields the input and output pin
                // counts that bound the two loops below.
                IntPtr intPtr = DBReg.GetBlockDesc(u32ID, ref blkTemp.m_u32Kind, ref blkTemp.m_u32LibNo, ref u32NbIn, ref u32NbOut);

				blkTemp.m_sName = Marshal.PtrToStringAnsi(intPtr);
				// Comments are looked up by block name rather than ID, so m_sName must be filled
				// first; the COMMENT_MODIF text becomes the short comment and the COMMENT_NORMAL
				// text the long one.
				blkTemp.m_sShortComment = WrapDBReg.GetComment((uint)DBReg.COMMENT_TYPE.COMMENT_MODIF, (uint)DBReg.COMMENT_OBJECT_TYPE.C_FB, blkTemp.m_sName);
				blkTemp.m_sLongComment  = WrapDBReg.GetComment((uint)DBReg.COMMENT_TYPE.COMMENT_NORMAL, (uint)DBReg.COMMENT_OBJECT_TYPE.C_FB, blkTemp.m_sName);
				
				// DBReg reports these flags as integers, and any nonzero value is taken as true.
				blkTemp.m_bNeedEN = (DBReg.BlockNeedEN(u32ID) != 0);
				blkTemp.m_bNeedENO = (DBReg.BlockNeedENO(u32ID) != 0);

                uint j = 0;

                for (j = 0; j < u32NbIn; j++)
                {
                    BlockPin bpTemp = new BlockPin();
                    blkTemp.m_lstInput.Add(bpTemp);

                    // The pin's type code is written into m_u32Type through ref here, and the next
                    // call turns that code into a type name, so the two calls must stay in this
                    // order.
                    IntPtr pPinName = DBReg.GetBlockInput(u32ID, j, ref bpTemp.m_u32Type);
                    bpTemp.m_sName = Marshal.PtrToStringAnsi(pPinName);

                    IntPtr pPinTypeName = DBReg.GetBlockPinTypeName(bpTemp.m_u32Type);
                    bpTemp.m_sType = Marshal.PtrToStringAnsi(pPinTypeName);

                    IntPtr pPinTypeName2 = DBReg.GetBlockInputPinTypeName(u32ID, j);
                    string sTypeNameText = Marshal.PtrToStringAnsi(pPinTypeName2);

                    IntPtr pPinValue = DBReg.GetBlockInputPinValue(u32ID, j);
                    bpTemp.m_sValue = Marshal.PtrToStringAnsi(pPinValue);

                    // Only input pins get a default value and ref/array flags; output pins keep ""
                    // for m_sValue and false for both flags.
                    bpTemp.m_bRef = DBReg.IsBlockInputRef(u32ID, j);
                    bpTemp.m_bArray = DBReg.IsBlockInputArray(u32ID, j);
                }

                for (j = 0; j < u32NbOut; j++)
                {
                    BlockPin bpTemp = new BlockPin();
                    blkTemp.m_lstOutput.Add(bpTemp);

                    IntPtr pPinName = DBReg.GetBlockOutput(u32ID, j, ref bpTemp.m_u32Type);
                    bpTemp.m_sName = Marshal.PtrToStringAnsi(pPinName);

                    IntPtr pPinTypeName = DBReg.GetBlockPinTypeName(bpTemp.m_u32Type);
                    bpTemp.m_sType = Marshal.PtrToStringAnsi(pPinTypeName);

                    IntPtr pPinTypeName2 = DBReg.GetBlockOutputPinTypeName(u32ID, j);
                    string sTypeNameText = Marshal.PtrToStringAnsi(pPinTypeName2);
                }

                // Whether the block can be extended is asked by name, not by ID.
                blkTemp.m_bCanExtend = DBReg.BlockCanBeExtended(blkTemp.m_sName);

                System.IntPtr pProperties = DBReg.GetBlockProperties(u32ID);

                // PtrToStringAnsi returns null for IntPtr.Zero, so this check keeps the
                // constructor's "" when no properties exist.
                if (pProperties.ToInt64() != 0)
                    blkTemp.m_sProperties = Marshal.PtrToStringAnsi(pProperties);

                System.IntPtr pSynxataxt = DBReg.GetBlockPropSyntax(u32ID);

                if (pSynxataxt.ToInt64() != 0)
                    blkTemp.m_sPropSyntax = Marshal.PtrToStringAnsi(pSynxataxt);

                blkTemp.m_hIcon = DBReg.GetFBIcon(u32ID);

                // All three constraint values come from the same query on this ID, told apart only
                // by the constraint type.
                blkTemp.m_u32Vers = DBReg.GetFBConstraint(u32ID, (uint)DBReg.CONSTRAINT_TYPE.C_VERS_CONST);
                blkTemp.m_u32Group1 = DBReg.GetFBConstraint(u32ID, (uint)DBReg.CONSTRAINT_TYPE.C_GROUP_1_CONST);
                blkTemp.m_u32Group2 = DBReg.GetFBConstraint(u32ID, (uint)DBReg.CONSTRAINT_TYPE.C_GROUP_2_CONST);

                System.IntPtr p = DBReg.GetFBAnyTypes(u32ID);
                blkTemp.m_sAnyType = Marshal.PtrToStringAnsi(p);
            }

            return lstBlock.Count;
        }

		/// <summary>
		/// One block input or output. Its strings start as "", so fields that GetBlocks does not
		/// set for output pins stay empty rather than null.
		/// </summary>
		public class BlockPin
		{
			public uint m_u32Type;
			public string m_sName = "";
			public string m_sType = "";
			public string m_sValue = "";
			public bool m_bRef;
			public bool m_bArray;
        };

		/// <summary>
		/// Holds everything GetBlocks reads for one block; m_lstInput and m_lstOutput hold BlockPin
		/// objects.
		/// </summary>
		public class Block
		{
			public uint m_u32ID;
			public string m_sName;
			public string m_sLibName;
			public uint m_u32Kind;
			public uint m_u32LibNo;
			public ArrayList m_lstInput;
			public ArrayList m_lstOutput;
			public string m_sShortComment;
			public string m_sLongComment;
			public bool m_bNeedEN;
			public bool m_bNeedENO;
			public bool m_bCanExtend;
			public string m_sProperties;
			public string m_sPropSyntax;
			public IntPtr m_hIcon;
			public uint m_u32Vers;
            public uint m_u32Group1;
            public uint m_u32Group2;
            public string m_sAnyType;

			/// <summary>
			/// The pin lists must exist before GetBlocks adds to them; m_hIcon starts as
			/// IntPtr.Zero, while the comment fields stay null until GetBlocks assigns them.
			/// </summary>
			public Block()
			{
				m_sName = "";
                m_sLibName = "";
				m_lstInput = new ArrayList();
				m_lstOutput = new ArrayList();
				m_sProperties = "";
				m_sPropSyntax = "";
				m_hIcon = new System.IntPtr();
				m_sAnyType = "";
			}
		}

		/// <summary>
		/// GetIOs stores the name as the channel index, a colon and a space, then the channel name.
		/// </summary>
		public class Channel
		{
			public string m_sName = "";
		}

		/// <summary>
		/// One group of an I/O board; m_lstChannel holds Channel objects and m_sProp holds the
		/// group's symbol properties text.
		/// </summary>
		public class IOGroup
		{
			public string m_sType = "";
			public string m_sPrefix = "";
			public string m_sName = "";
			public ArrayList m_lstChannel = new ArrayList();
			public string m_sProp = "";	
		}

		/// <summary>
		/// One I/O board read by GetIOs; m_lstGroup holds its IOGroup objects.
		/// </summary>
		public class IO
		{
			public uint m_u32ID;
			public string m_sName = "";
			public string m_sShortComment = "";
			public string m_sLongComment = "";
			public ArrayList m_lstGroup = new ArrayList();
		}

		/// <summary>
		/// Filled by GetProfiles; m_sText and m_sLibName come from separate queries on the profile
		/// ID.
		/// </summary>
		public class Profile
		{
			public uint m_u32ID;
			public string m_sName = "";
			public string m_sShortComment = "";
			public string m_sLongComment = "";
			public string m_sText = "";
			public string m_sLibName = "";
            }

		/// <summary>
		/// Same field layout as Profile, filled by GetTypes from the type queries instead.
		/// </summary>
		public class RegType
		{
			public uint m_u32ID;
			public string m_sName = "";
			public string m_sShortComment = "";
			public string m_sLongComment = "";
			public string m_sText = "";
			public string m_sLibName = "";
        }

		public class IOD
		{
			public uint m_u32ID;
			public string m_sPrefix = "";
			public string m_sTitle	= "";
			public string m_sPathName = "";
		};

		/// <summary>
		/// m_u32Profile is written by GetDescASi through out, and m_str holds the text
		/// ProfileAsiToStr writes for this ID.
		/// </summary>
		public class ASIProfile
		{
			public uint m_u32ID;
			public uint m_u32Profile = 0;
            public string m_sName = "";
			public string m_str = "";
		}

		/// <summary>
		/// Appends one name per I/O library index, from 0 to the count minus one; GetIOs,
		/// GetProfiles and GetTypes rely on these names to query each library.
		/// </summary>
		public static int GetLibs(ArrayList lstLib)
		{
			uint dwNbIOLib = DBReg.GetNbIOLib();

			for (uint u = 0; u < dwNbIOLib; u++)
			{
				IntPtr intPtrName = DBReg.GetIOLibName(u);
				string sName = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(intPtrName);

				lstLib.Add(sName);
			}
			return lstLib.Count;
		}

		/// <summary>
		/// The library list is local and discarded; only the IO objects from every library
		/// accumulate in lstIO, in library order.
		/// </summary>
		public static int GetIOs(ArrayList lstIO)
		{
			ArrayList lstLib = new ArrayList();
			WrapDBReg.GetLibs(lstLib);

			foreach (string sLib in lstLib)
			{
				uint dwNb = DBReg.GetNbIO(sLib);
				uint[] tab_u32_id = new uint[dwNb];
				int i;

				DBReg.GetIOs(sLib, tab_u32_id);

				for (i = 0; i < (int)dwNb; i++)
				{
					uint u32ID = tab_u32_id[i];

					IO ioTemp = new IO();  // cree un objet a chaque tour de boucle
					lstIO.Add(ioTemp);        //met cette page a chaque tour de boucle dans la liste
					ioTemp.m_u32ID = u32ID;

					uint u32NbGroup = 0;
					// Returns the board name and, through out, the number of groups walked below.
					IntPtr intPtr = DBReg.GetIODesc(u32ID, out u32NbGroup);

					ioTemp.m_sName = Marshal.PtrToStringAnsi(intPtr);
					ioTemp.m_sShortComment = WrapDBReg.GetComment((uint)DBReg.COMMENT_TYPE.COMMENT_MODIF, (uint)DBReg.COMMENT_OBJECT_TYPE.C_IO, ioTemp.m_sName);
					ioTemp.m_sLongComment = WrapDBReg.GetComment((uint)DBReg.COMMENT_TYPE.COMMENT_NORMAL, (uint)DBReg.COMMENT_OBJECT_TYPE.C_IO, ioTemp.m_sName);

					for (uint iGroup = 0; iGroup < u32NbGroup; iGroup++)
					{
						IOGroup ioGroup = new IOGroup();
						ioTemp.m_lstGroup.Add(ioGroup);

						IntPtr hType = new IntPtr();
						IntPtr hPrefix = new IntPtr();

						// One call returns the group name and writes the type and prefix pointers
						// through out.
						IntPtr hName = DBReg.GetIOGroupDesc(u32ID, iGroup, out hType, out hPrefix);

						ioGroup.m_sType = Marshal.PtrToStringAnsi(hType);
						ioGroup.m_sPrefix = Marshal.PtrToStringAnsi(hPrefix);
						ioGroup.m_sName = Marshal.PtrToStringAnsi(hName);

						uint NbMin = 0;
						uint NbMax = 0;
						// The returned channel count bounds the channel loop.
						uint nbChannel = DBReg.GetIOGroupNbChannel(u32ID, iGroup, out NbMin, out NbMax);

						for (uint iChannel = 0; iChannel < nbChannel; iChannel++)
						{
							Channel ioChannel = new Channel();
							ioGroup.m_lstChannel.Add(ioChannel);
							IntPtr hChannelName = DBReg.GetIOChannelName(u32ID, iGroup, iChannel);
							string sChannelName = Marshal.PtrToStringAnsi(hChannelName);
							// For example, channel index 3 with name "IN" is stored as "3: IN".
							ioChannel.m_sName = iChannel.ToString() + ": " + sChannelName;
						}

						// Each group gets only the SYMBOL_PROPERTIES text.
						IntPtr hProperty = DBReg.GetIOProperty(u32ID, iGroup, (uint)DBReg.IO_PROPERTIES.SYMBOL_PROPERTIES);
						ioGroup.m_sProp = Marshal.PtrToStringAnsi(hProperty);
					}
				}
			}

			return lstIO.Count;
		}

		/// <summary>
		/// Profiles from all libraries go into one list, and the comments use the C_PROFILE object
		/// type.
		/// </summary>
		public static int GetProfiles(ArrayList lstProfile)
		{
			ArrayList lstLib = new ArrayList();
			WrapDBReg.GetLibs(lstLib);

			foreach (string sLib in lstLib)
			{
				uint dwNb = DBReg.GetNbProfile(sLib);
				uint[] tab_u32_id = new uint[dwNb];
				int i;

				DBReg.GetProfiles(sLib, tab_u32_id);

				for (i = 0; i < (int)dwNb; i++)
				{
					Profile profileTemp = new Profile();  // cree un objet a chaque tour de boucle
					lstProfile.Add(profileTemp);        //met cette page a chaque tour de boucle dans la liste

					uint u32ID = tab_u32_id[i];
					profileTemp.m_u32ID = u32ID;

					IntPtr name = DBReg.GetProfileName(u32ID);
					profileTemp.m_sName = Marshal.PtrToStringAnsi(name);

					profileTemp.m_sShortComment = WrapDBReg.GetComment((uint)DBReg.COMMENT_TYPE.COMMENT_MODIF, (uint)DBReg.COMMENT_OBJECT_TYPE.C_PROFILE, profileTemp.m_sName);
					profileTemp.m_sLongComment = WrapDBReg.GetComment((uint)DBReg.COMMENT_TYPE.COMMENT_NORMAL, (uint)DBReg.COMMENT_OBJECT_TYPE.C_PROFILE, profileTemp.m_sName);

					IntPtr intPtr = DBReg.GetProfileText(u32ID);
					profileTemp.m_sText = Marshal.PtrToStringAnsi(intPtr);

					// The library name is asked from DBReg for each profile instead of reusing
					// sLib.
					IntPtr libName = DBReg.GetProfileLibName(u32ID);
					profileTemp.m_sLibName = Marshal.PtrToStringAnsi(libName);
				}
			}
			return lstProfile.Count;
		}

		/// <summary>
		/// Same walk as GetProfiles, but over types and with the C_TYPE comment object type.
		/// </summary>
		public static int GetTypes(ArrayList lstTypes)
		{
			ArrayList lstLib = new ArrayList();
			WrapDBReg.GetLibs(lstLib);

			foreach (string sLib in lstLib)
			{
				uint dwNb = DBReg.GetNbType(sLib);
				uint[] tab_u32_id = new uint[dwNb];
				int i;

				DBReg.GetTypes(sLib, tab_u32_id);

				for (i = 0; i < (int)dwNb; i++)
				{
					RegType regTypeTemp = new RegType();  // cree un objet a chaque tour de boucle
					lstTypes.Add(regTypeTemp);        //met cette page a chaque tour de boucle dans la liste

					uint u32ID = tab_u32_id[i];
					regTypeTemp.m_u32ID = u32ID;

					IntPtr name = DBReg.GetTypeName(u32ID);
					regTypeTemp.m_sName = Marshal.PtrToStringAnsi(name);

					regTypeTemp.m_sShortComment = WrapDBReg.GetComment((uint)DBReg.COMMENT_TYPE.COMMENT_MODIF, (uint)DBReg.COMMENT_OBJECT_TYPE.C_TYPE, regTypeTemp.m_sName);
					regTypeTemp.m_sLongComment = WrapDBReg.GetComment((uint)DBReg.COMMENT_TYPE.COMMENT_NORMAL, (uint)DBReg.COMMENT_OBJECT_TYPE.C_TYPE, regTypeTemp.m_sName);

					IntPtr intPtr = DBReg.GetTypeText(u32ID);
					regTypeTemp.m_sText = Marshal.PtrToStringAnsi(intPtr);

					IntPtr libName = DBReg.GetTypeLibName(u32ID);
					regTypeTemp.m_sLibName = Marshal.PtrToStringAnsi(libName);
				}
			}
			return lstTypes.Count;
		}

		/// <summary>
		/// Unlike the per-library readers, this takes one global count and ID list without a
		/// library name or mask.
		/// </summary>
		public static int GetIODs(ArrayList lstIODs)
		{
			uint dwNb = DBReg.GetNbIOD();
			uint[] tab_u32_id = new uint[dwNb];
			int i = 0;

			DBReg.GetIODs(tab_u32_id);

			for (i = 0; i < (int)dwNb; i++)
			{
				IOD IODTemp = new IOD();  // cree un objet a chaque tour de boucle
				lstIODs.Add(IODTemp);        //met cette page a chaque tour de boucle dans la liste

				uint u32ID = tab_u32_id[i];
				IODTemp.m_u32ID = u32ID;

				IntPtr intPtrPrefix = DBReg.GetIODPrefix(u32ID);
				IODTemp.m_sPrefix = Marshal.PtrToStringAnsi(intPtrPrefix);

				IntPtr intPtrTitle = DBReg.GetIODTitle(u32ID);
				IODTemp.m_sTitle = Marshal.PtrToStringAnsi(intPtrTitle);

				IntPtr intPtrPath = DBReg.GetIODPathname(u32ID);
				IODTemp.m_sPathName = Marshal.PtrToStringAnsi(intPtrPath);
			}

			return lstIODs.Count;
		}

		/// <summary>
		/// Collects the ASi profiles from one global ID list, reading each one's name, profile
		/// value and text form.
		/// </summary>
		public static int GetASIProfiles(ArrayList lstASIs)
		{
			uint dwNb = DBReg.GetNbProfileASi();
			uint[] tab_u32_id = new uint[dwNb];
			int i;

			DBReg.GetProfilesASi(tab_u32_id);

			for (i = 0; i < (int)dwNb; i++)
			{
				ASIProfile asiTemp = new ASIProfile();
				lstASIs.Add(asiTemp);

				uint u32ID = tab_u32_id[i];			
				asiTemp.m_u32ID = u32ID;

				IntPtr p = DBReg.GetDescASi(u32ID, out asiTemp.m_u32Profile);
				asiTemp.m_sName = Marshal.PtrToStringAnsi(p);

				// The text is written into a buffer with room for 256 characters and then copied
				// out with ToString.
				StringBuilder sbTemp = new StringBuilder(256);
				DBReg.ProfileAsiToStr(u32ID, sbTemp);
				asiTemp.m_str = sbTemp.ToString();
			}

			return lstASIs.Count;
		}

		#region comment
		/// <summary>
		/// Two-step read: first the length, then a StringBuilder with one extra slot, passing
		/// length+1 as the buffer size; for a length of 12 the capacity and the size passed are
		/// both 13. A length of 0 returns "" without the second call.
		/// </summary>
		public static String GetComment(uint dwCommType, uint dwObjectType, String szObjectName)
		{
			uint dwLenght = DBReg.GetCommentLength(dwCommType, dwObjectType, szObjectName);

			if (dwLenght == 0)
				return "";

			StringBuilder sb = new StringBuilder((int)dwLenght + 1);

			DBReg.GetComment(dwCommType, dwObjectType, szObjectName, sb, dwLenght + 1);

			return sb.ToString();
		}
		#endregion
	}
}
