/*
 * Refreshes the register view of the selected EtherCAT slave. When the master is online, Execute
 * reads a 4128-byte block from address 0 of that slave; offline it uses a zero-filled block of the
 * same size. It then clears memoryModel.Model.Children and rebuilds it from the BitsTable lists.
 * Each table takes its value from the block at its Offset, splits it into bit fields through its
 * BitsDescription entries and gathers the matching variant texts into Descriptions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.Core.Base.Utils;

namespace SyreLio.EtherCATConfig.Command.SlaveMemory
{
	public class UpdateSlaveMemoryCommand : ICommand
	{
		private SlaveMemoryModel memoryModel;
		/// <summary>
		/// Holds the value read from the table at offset 320, starts at 0 and keeps its last value
		/// across lists and Execute calls. A table with a DependancyBitValue is shown only when
		/// that value equals this field.
		/// </summary>
		private int bitValuePDIControl;

		#region ICommand Members

		public bool CanExecute(object parameter)
		{
			return true;
		}

		private System.EventHandler canExcecuteChanged;

		public event System.EventHandler CanExecuteChanged
		{
			add
			{
				System.EventHandler cachedHandler;
				System.EventHandler newHandler;
				do
				{
					cachedHandler = this.canExcecuteChanged;
					newHandler = (System.EventHandler)System.Delegate.Combine(cachedHandler, value);
				} while (System.Threading.Interlocked.CompareExchange(ref this.canExcecuteChanged, newHandler, cachedHandler) != cachedHandler);
			}
			remove
			{
				System.EventHandler cachedHandler;
				System.EventHandler newHandler;
				do
				{
					cachedHandler = this.canExcecuteChanged;
					newHandler = (System.EventHandler)System.Delegate.Remove(cachedHandler, value);
				} while (System.Threading.Interlocked.CompareExchange(ref this.canExcecuteChanged, newHandler, cachedHandler) != cachedHandler);
			}
		}

		public void Execute(object parameter)
		{
			byte[] readData;
			memoryModel = parameter as SlaveMemoryModel;

			if (memoryModel != null)
			{
				if (memoryModel.EtherCATToolModel.OnlineMaster)
				{
					GetData(0,
					        4128,
					        out readData,
					        memoryModel.EtherCATToolModel);
				}
				else
				{
					readData = new byte[4128];
				}
				memoryModel.Model.Children.Clear();
				BuildBitsTableList(readData);
			}
		}

		#endregion

		#region Static methods

		private static bool GetData(short startAddr, short dataLen, out byte[] readData,
									EtherCATConfigToolModel etherCATToolModel)
		{
			// The position index is the negated AutoIncAddr of the selected slave, so an
			// AutoIncAddr of -2 addresses position 2.
			short positionIndex = (short)-etherCATToolModel.SelectedSlaveConfig.SlaveMain.AutoIncAddr;
			readData = new byte[dataLen];
			int result = 0;

			// Exactly one slave is addressed (count 1). A non-zero result is shown through
			// EtherCATErrors and makes the method return false, but Execute does not check the
			// return value and builds the view from the buffer either way.
			result = EtherCAT_Utils.ReadMemoryByPosIndex(etherCATToolModel.MasterHandle, 1, new short[] { positionIndex }, startAddr, dataLen, ref readData);
			if (result != 0)
			{
				etherCATToolModel.EtherCATErrors.ShowErrorTextMessage("ReadMemoryByPosIndex", result, string.Empty);
				return false;
			}
			return true;
		}

		private static void UpdateBitsTableValues(BitsTable bitsTable, byte[] readData)
		{
			int outOffset;
			bitsTable.LengthInBits = bitsTable.GetBitsCount(out outOffset);
			int position = bitsTable.Offset;

			if (bitsTable.LengthInBytes != null)
			{
				int lengthByte = (int)bitsTable.LengthInBytes;
				bitsTable.ValueInDec = UpdateValueByLengthByte(lengthByte, readData, position);
				// The hex width is two digits per byte. For example, a 2-byte table whose bytes
				// are 0x34 and 0x12 gives ValueInDec 4660 and ValueInHex "1234" on a little-endian
				// machine.
				bitsTable.ValueInHex = string.Format("{0:X" + lengthByte * 2 + "}", bitsTable.ValueInDec);
			}

			bitsTable.Descriptions = string.Empty;
			foreach (BitsDescription bitsDescription in bitsTable.ListBitsDescription)
			{
				int lengthBits = bitsDescription.GetBitsCount(out outOffset);

				bitsDescription.ValueInDec = bitsTable.ValueInDec;
				bitsDescription.ValueInHex = bitsTable.ValueInHex;

				// With a single description, that description keeps the whole table value and hex
				// text. With several, each one gets the slice that BitHelper32.GetSubSet returns
				// for its own offset and bit count, formatted as at least two hex digits.
				if(bitsTable.ListBitsDescription.Count != 1)
				{
					if (bitsTable.ValueInDec != null)
					{
						BitHelper32 bitHelper = new BitHelper32((uint)bitsTable.ValueInDec);
						bitsDescription.ValueInDec = (int)bitHelper.GetSubSet(outOffset, lengthBits);
					}

					bitsDescription.ValueInHex = string.Format("{0:X" + 2 + "}", bitsDescription.ValueInDec);
				}

				foreach (BitDescrVariant bitDescrVariant in bitsDescription.ListBitDescrVariant)
				{
					if(bitDescrVariant.BitValue == bitsDescription.ValueInDec && bitsDescription.ValueInDec!=null)
					{
						bitsDescription.Descriptions = bitDescrVariant.Descr;
						break;
					}
				}

				if (!string.IsNullOrWhiteSpace(bitsDescription.Descriptions))
				{
					bitsTable.Descriptions += (string.Format("{0} - {1},  ", bitsDescription.Description, bitsDescription.Descriptions));
				}
			}

			if (!string.IsNullOrWhiteSpace(bitsTable.Descriptions))
			{
				// Each entry ends in a comma and two spaces, so three characters are cut.
				bitsTable.Descriptions = bitsTable.Descriptions.Remove(bitsTable.Descriptions.Length-3); //Remove last ", "
			}
		}

		/// <summary>
		/// Updates the table value the same way UpdateBitsTableValues does, but collects no texts.
		/// It returns the field value of the first description when the table has more than one,
		/// and returns -1 for a table with one or no descriptions, or when that value is null.
		/// </summary>
		private static int GetBitValuePDIControl(BitsTable bitsTable, byte[] readData)
		{
			int outOffset;
			bitsTable.LengthInBits = bitsTable.GetBitsCount(out outOffset);
			int position = bitsTable.Offset;

			if (bitsTable.LengthInBytes != null)
			{
				int lengthByte = (int)bitsTable.LengthInBytes;
				bitsTable.ValueInDec = UpdateValueByLengthByte(lengthByte, readData, position);
				bitsTable.ValueInHex = string.Format("{0:X" + lengthByte * 2 + "}", bitsTable.ValueInDec);
			}

			bitsTable.Descriptions = string.Empty;
			foreach (BitsDescription bitsDescription in bitsTable.ListBitsDescription)
			{
				int lengthBits = bitsDescription.GetBitsCount(out outOffset);

				bitsDescription.ValueInDec = bitsTable.ValueInDec;
				bitsDescription.ValueInHex = bitsTable.ValueInHex;

				if (bitsTable.ListBitsDescription.Count != 1)
				{
					if (bitsTable.ValueInDec != null)
					{
						BitHelper32 bitHelper = new BitHelper32((uint)bitsTable.ValueInDec);
						bitsDescription.ValueInDec = (int)bitHelper.GetSubSet(outOffset, lengthBits);
					}
					return bitsDescription.ValueInDec ?? -1;
				}
			}
			return -1;
		}

		/// <summary>
		/// Converts the bytes at position into an int, using BitConverter's machine byte order.
		/// Lengths 1, 2 and 4 read unsigned integers, and 4-byte values from 0x80000000 upward wrap
		/// to negative. Lengths 5 to 7 read eight bytes and keep the low 32 bits. Any other length,
		/// such as 3 or 8, reads four bytes as a float and truncates toward zero.
		/// </summary>
		private static int UpdateValueByLengthByte(int bytes, byte[] readData, int position)
		{
			int val;
			if (bytes == 1)
			{
				val = readData[position];
			}
			else if (bytes == 2)
			{
				val = BitConverter.ToUInt16(readData, position);
			}
			else if (bytes == 4)
			{
				val = (int)BitConverter.ToUInt32(readData, position);
			}
			else if (bytes > 4 && bytes < 8)
			{
				val = (int)BitConverter.ToUInt64(readData, position);
			}
			else
			{
				val = (int)BitConverter.ToSingle(readData, position);
			}
			return val;
		}

		private void BuildBitsTableList(byte[] readData)
		{
			// Children receives the tables in this order: the general list, then the list06 group
			// repeated GetFmmuNumber times with labels starting at 1, then the list08 group
			// repeated GetSmNumber times with labels starting at 0, and finally list09.
			InitBitsTableList(memoryModel.ListBitsTable, readData);
			var number = memoryModel.EtherCATToolModel.SelectedSlaveConfig.SlaveMain.GetFmmuNumber();
			AddBitsTableList68(memoryModel.ListBitsTable06, number, readData, 1);

			number = memoryModel.EtherCATToolModel.SelectedSlaveConfig.SlaveMain.GetSmNumber();
			AddBitsTableList68(memoryModel.ListBitsTable08, number, readData, 0);

			InitBitsTableList(memoryModel.ListBitsTable09, readData);
		}

		private void InitBitsTableList(List<BitsTable> wrapperListBitsTable, byte[] readData)
		{
			BitsTable tmpBitsTable = null;
			foreach (BitsTable bitsTable in wrapperListBitsTable)
			{
				// The offset-320 value is taken before the range check, so bitValuePDIControl
				// updates even when that table lies outside the shown range.
				if (bitsTable.Offset == 320)
				{
					bitValuePDIControl = GetBitValuePDIControl(bitsTable, readData);
				}
				if (bitsTable.Offset >= memoryModel.StartPosition && bitsTable.Offset < memoryModel.EndPosition)
				{
					if (bitsTable.DependancyBitValue != null)
					{
						if (bitsTable.DependancyBitValue != bitValuePDIControl)
						{
							continue;
						}
					}
					UpdateBitsTableValues(bitsTable, readData);

					// The offset-338 table is held back and added right after the offset-337
					// table. It therefore appears only when an in-range 337 table follows it in
					// this list.
					if(bitsTable.Offset != 338)
					{
						memoryModel.Model.Children.Add(bitsTable);
					}

					if(bitsTable.Offset == 338)
					{
						tmpBitsTable = bitsTable;
					}
					if(bitsTable.Offset == 337 && tmpBitsTable != null)
					{
						memoryModel.Model.Children.Add(tmpBitsTable);
					}
				}
			}
		}

		private void AddBitsTableList68(List<BitsTable> list, int number, byte[] readData, int startInd)
		{
			int len = 0;
			int outOffset;
			foreach (BitsTable table in list)
			{
				int bitLen = table.GetBitsCount(out outOffset);
				// Each table's byte size is (bits + 1) / 8, so 8 bits count as 1 byte and 15 bits
				// as 2. The sum of these sizes is the stride between repeated groups.
				int byteLen = ((bitLen + 1) / 8);
				len += byteLen;
			}
			for (int i = 0; i < number; i++)
			{
				foreach (BitsTable bitsTable in list)
				{
					BitsTable newBitsTable = bitsTable.Clone() as BitsTable;

					// For example, with a 16-byte stride the copy for i = 2 sits 32 bytes after
					// its template, and with startInd 1 its "%y" becomes "3". Copies outside
					// StartPosition to EndPosition are skipped.
					int newOffset = bitsTable.Offset + (i * len);
					if (newOffset >= memoryModel.StartPosition && newOffset < memoryModel.EndPosition)
					{
						if (newBitsTable != null)
						{
							newBitsTable.Description = bitsTable.Description.Replace("%y", (i + startInd).ToString("X"));
							newBitsTable.OffsetStr = "0" + newOffset.ToString("X") + " - " + newBitsTable.Description;
							newBitsTable.Offset = newOffset;
							if (newBitsTable.Offset >= memoryModel.StartPosition && newBitsTable.Offset <= memoryModel.EndPosition)
							{
								UpdateBitsTableValues(newBitsTable, readData);
								memoryModel.Model.Children.Add(newBitsTable);
							}
						}
					}
				}
			}
		}
		#endregion
	}
}
