using System;
using System.Collections.Generic;
using System.Linq;

using CommInterfaces;
using HMI;
using CommUtils;

namespace EMI
{
	public class ExternalMessageInterface2 : ExternalMessageInterface
	{
		private ICommunication m_Comm;

		private bool hostIsLitttleEndian;

		public ExternalMessageInterface2(ICommunication communication)
			: base(communication)
		{
			m_Comm = communication;
			hostIsLitttleEndian = true;
			TimeoutInMs = 4000;
		}

		/// <summary>
		/// Translate names to MTRs
		/// </summary>
		/// <param name="names">List of names</param>
		/// <param name="mtrs">MTR output list, same order as names</param>
		/// <returns>True on success</returns>
		public bool GetVariableMtrs(IList<string> names, out List<clsMtr> mtrs)
		{
			return GetVariableMtrs(names, null, null, out mtrs);
		}

		/// <summary>
		/// Translate names to MTRs
		/// </summary>
		/// <param name="names">List of names</param>
		/// <param name="modules">module for variables or NULL if not specified</param>
		/// <param name="tables">table for variables or NULL if not specified</param>
		/// <param name="mtrs">MTR output list, same order as names</param>
		/// <returns>True on success</returns>
		public bool GetVariableMtrs(IList<string> names, IList<int>modules, IList<int>tables, out List<clsMtr> mtrs)
		{
			int result;
			int numEntries = names.Count;
			mtrs = new List<clsMtr>();

			// build the Data package
			List<byte> data = new List<byte>();
			HMIMessage inputMsg = new HMIMessage();
			HMIMessage outputMsg = new HMIMessage();

			// %CmdNo
			data.Add(0x08);
			// %% reserved module
			data.Add(0x00);
			// %% reserved table
			data.Add(0x00);
			// %% number of entries (MSB)
			data.Add((byte)(numEntries >> 8));
			// %% number of entries (LSB)
			data.Add((byte)(numEntries & 0xFF));
			// send the names
			for (int i=0; i < names.Count; i++)
			{ // %% module MSB
				if (modules != null)
				{
					data.Add((byte)((modules[i]>>8) & 0xFF));
					data.Add((byte)((modules[i]) & 0xFF));
				}
				else
				{
					data.Add((byte)(0));
					data.Add((byte)(0));
				}                
				// %% table MSB
                if(tables != null)
                {
					data.Add((byte)((tables[i] >> 8) & 0xFF));
					data.Add((byte)((tables[i]) & 0xFF));
                }
                else
                {
                    data.Add((byte)(0));
                    data.Add((byte)(0));
                }
                // split names
				string name = names[i];
				// %% name byte by byte
				for (int j = 0; j < name.Length; j++)
				{
					data.Add((byte)name[j]);
				}
				data.Add(0);
			}


			inputMsg.DataField = data.ToArray();
			inputMsg.Object = (byte)EMI.ExtMsgInfDefines.Object.PARAMETER_ACCESS_OBJECT;

			// call protocol
			result = m_Comm.SendReceive((byte)EMI.ExtMsgInfDefines.Object.PARAMETER_ACCESS_OBJECT, inputMsg, outputMsg, TimeoutInMs);

			if (result != (int)SendReceiveResults.Success)
			{
				return false;
			}

			if (outputMsg.DataField.Length < (1 + numEntries * 6))
			{
				return false;
			}

			if (outputMsg.DataField[0] != 0)
			{
				return false;
			}

			int offset = 1;
			clsMtr mtr;
			for (int i=0; i < numEntries; i++)
			{
				mtr = new clsMtr();
				mtrs.Add(mtr);
				readMtrFromBigEndianArray(outputMsg.DataField, offset, mtr);
				// move to the next mtr
				offset += 6;
			}
			return true;
		}

		/// <summary>
		/// Get values for given MTRs. For information on the types returned, see CommUtils.IECGeneralTypes
		/// </summary>
		/// <param name="mtrs">Input MTRs</param>
		/// <param name="varTypes">Output types</param>
		/// <param name="values">Raw values as byte arrays. Byte order comes straight from the message, i.e. little endian.</param>
		/// <returns>True on success. False indicates connection error, or VC did not respond with success code.</returns>
		public bool GetVariables(IList<clsMtr> mtrs, out List<IECDataTypes> varTypes, out List<byte[]> values)
		{
			lock (this)
			{
				varTypes = new List<IECDataTypes>();
				values = new List<byte[]>();

				int numEntries = mtrs.Count;

				if(numEntries <= 0)
				{
					return false;
				}
	
				// build the Data package
				List<byte> data = new List<byte>();
				HMIMessage inputMsg = new HMIMessage();
				HMIMessage outputMsg = new HMIMessage();
				clsMtr mtr;

				// Build data
				// %CmdNo
				data.Add(0x09);
				// %% reserved module
				data.Add(0x00);
				// %% reserved table
				data.Add(0x00);
				// value formatting, 2 = string:
				data.Add(0x02);				
				// %% reserved
				data.Add(0x00);
				data.Add(0x00);
				data.Add(0x00);
				data.Add(0x00);
				data.Add(0x00);

				for(int i=0; i < mtrs.Count; i++)
				{
					mtr = mtrs[i];
					addMtrToBigEndianArray(data, mtrs[i]);
				}

				inputMsg.DataField = data.ToArray();
				inputMsg.Object = (byte)EMI.ExtMsgInfDefines.Object.PARAMETER_ACCESS_OBJECT;
	
				// call protocol
				int result = m_Comm.SendReceive((byte)EMI.ExtMsgInfDefines.Object.PARAMETER_ACCESS_OBJECT, inputMsg, outputMsg, TimeoutInMs);
	
				if (result != (int)SendReceiveResults.Success)
				{
					return false;
				}

				byte[] re = outputMsg.DataField;
				
				if( re.Length < 6 )
				{
					return false;
				}

				if( re[0] != (int)EMI.ExtMsgInfDefines.ErrorCode.ERR_OK )
				{
					return false;
				}

				int iPos = 1;

				for( int i = 0; i < mtrs.Count; ++i )
				{
					// Get Size of data
					uint iSize;
					bool bSuccess;
					bSuccess = readUint16FromBigEndianArray(re, iPos, out iSize);
					if(! bSuccess)
					{
						return false;
					}
					uint iDataType;

					// Data Type
					bSuccess = readUint16FromBigEndianArray(re, iPos+2, out iDataType);
					if (!bSuccess)
					{
						return false;
					}
					iPos += 2 * sizeof(UInt16);

					// Must be able to read all that fits
					if( re.Length < iPos + iSize)
					{
						return false;
					}

					// Get RawValue
					byte[] bRaw = new byte[iSize];
					for( int j = 0; j < iSize; ++j )
					{
						bRaw[j] = re[iPos+j];
					}

					varTypes.Add((IECDataTypes)iDataType);
					values.Add(bRaw);
					
					iPos += (int) iSize;
					
				}
			}

			// success
			return true;
		}

		public bool SetVariablesAsString(IList<clsMtr> mtrs, IList<string> values)
		{
			int numEntries = mtrs.Count;

			if( numEntries != values.Count )
			{
				return false;
			}
			// build the Data package
			List<byte> data = new List<byte>();
			HMIMessage inputMsg = new HMIMessage();
			HMIMessage outputMsg = new HMIMessage();

			// Build data
			// %CmdNo
			data.Add(0x0A);
			// %% reserved module
			data.Add(0x00);
			// %% reserved table
			data.Add(0x00);
			// %% number of entries MSB
			data.Add((byte)((numEntries >> 24) & 0xFF));
			data.Add((byte)((numEntries >> 16) & 0xFF));
			// %% number of entries LSB
			data.Add((byte)((numEntries >> 8) & 0xFF));
			data.Add((byte)(numEntries & 0xFF));
			
			for (int i = 0; i < numEntries; ++i)
			{
				addMtrToBigEndianArray(data, mtrs[i]);
				string value = values[i];
				for(int j = 0; j < value.Length; j++)
				{
					data.Add((byte) value[j]);
				}
				data.Add(0x00);
			}

			inputMsg.DataField = data.ToArray();
			inputMsg.Object = (byte) EMI.ExtMsgInfDefines.Object.PARAMETER_ACCESS_OBJECT;

			// call protocol
			int result = m_Comm.SendWriteWithResponse((byte)EMI.ExtMsgInfDefines.Object.PARAMETER_ACCESS_OBJECT, inputMsg, outputMsg, TimeoutInMs);

			if (result != (int)SendReceiveResults.Success)
			{
				return false;
			}

			byte[] re = outputMsg.DataField;
			
			if( re.Length < 1 )
			{
				return false;
			}

			if( re[0] != (int)EMI.ExtMsgInfDefines.ErrorCode.ERR_OK )
			{
				return false;
			}

			// success
			return true;
		}

		/// <summary>
		/// Read input/output/parameter/input analog mode data value
		/// </summary>
		/// <param name="slot">Slot number</param>
		/// <param name="table">Table: either DIGITAL_IN, ANALOG_IN, DIGITAL_OUT, ANALOG_OUT, PARAMETER or INPUT_ANALOG_MODE</param>
		/// <param name="entry">Table entry</param>
        /// <param name="data">Read data</param>
        /// <returns>True if success, false if communication error or response other than OK received.</returns>
        public bool ReadIOValue(E_SlotNum slot, E_IOTableNum table, int entry, out int data)
		{
			data = 0;

			byte[] readData;
            bool success = readIOValueInternal(slot, table, 2, entry, out readData);
            if (! success)
            {
                return success;
            }

            try
            {
                switch (table)
                {
                    case E_IOTableNum.DIGITAL_IN:
                    case E_IOTableNum.DIGITAL_OUT:
                        data = readData[0];
                        break;
                    case E_IOTableNum.ANALOG_IN:
                    case E_IOTableNum.ANALOG_OUT:
                        data = (readData[0] << 8) + readData[1];
                        break;
                    case E_IOTableNum.PARAMETER:
                        data = (readData[0] << 8) + readData[1];
                        break;
                    case E_IOTableNum.INPUT_ANALOG_MODE:
                        data = readData[0];
                        break;
                    default:
                        return false;
                }
            }
            catch (Exception)
            { // index out of bounds
                return false;
            }
            return true;
		}

        /// <summary>
		/// Read input/output/parameter/input analog mode data values
		/// </summary>
		/// <param name="slot">Slot number</param>
		/// <param name="table">Table: either DIGITAL_IN, ANALOG_IN, DIGITAL_OUT, ANALOG_OUT, PARAMETER or INPUT_ANALOG_MODE</param>
        /// <param name="data">Read data</param>
        /// <returns>True if success, false if communication error or response other than OK received.</returns>
        public bool ReadIOValues(E_SlotNum slot, E_IOTableNum table, out byte[] data)
        {
            data = null;

            byte[] rawData;
            bool success = readIOValueInternal(slot, table, 12, 0, out rawData);
            if (!success)
            {
                return success;
            }
            data = rawData; // the error code byte is already left out
            return true;
        }

        /// <summary>
		/// Write input/output/parameter/input_analog_mode data value
		/// </summary>
		/// <param name="slot">Slot number</param>
        /// <param name="table">Table: either DIGITAL_IN_START, ANALOG_IN_START, DIGITAL_OUT_START, ANALOG_OUT_START, PARAMETER_START or INPUT_ANALOG_MODE</param>
		/// <param name="entry">Entry of the data table</param>
        /// <param name="data">Written data</param>
		public bool WriteIOValue(E_SlotNum slot, E_IOTableNum table, int entry, int data)
		{
            byte[] rawData = null;
			switch (table)
			{
                case E_IOTableNum.DIGITAL_IN:
                case E_IOTableNum.DIGITAL_OUT:
                    rawData = new byte[1];
                    rawData[0] = (byte)data;
				break;
			
                case E_IOTableNum.ANALOG_IN:
                case E_IOTableNum.ANALOG_OUT:
                    rawData = new byte[2];
                    rawData[0] = (byte)(data >> 8);
                    rawData[1] = (byte)(data & 0xff);
				break;
                case E_IOTableNum.PARAMETER:
                    rawData = new byte[2];
                    rawData[0] = (byte)(data >> 8);
                    rawData[1] = (byte)(data & 0xff);
                break;
                case E_IOTableNum.INPUT_ANALOG_MODE:
                    rawData = new byte[1];
                    rawData[0] = (byte)data;
                break;
				default:
                    return false;
			}
			
            return writeIOValueInternal(slot, table, 2, entry, rawData);
		}

        /// <summary>
		/// Write input/output/parameter/input_analog_mode data values
		/// </summary>
		/// <param name="slot">Slot number</param>
        /// <param name="table">Table: either DIGITAL_IN_START, ANALOG_IN_START, DIGITAL_OUT_START, ANALOG_OUT_START, PARAMETER_START or INPUT_ANALOG_MODE</param>
        /// <param name="data">Written data</param>
        public bool WriteIOValues(E_SlotNum slot, E_IOTableNum table, IList<byte> data)
        {
            return writeIOValueInternal(slot, table, 1, 0, data);
        }

		/// <summary>
		/// Stop program execution
		/// </summary>
		public bool ResetFC()
        {
            // build the Data package
            List<byte> data = new List<byte>();
            HMIMessage inputMsg = new HMIMessage();
            HMIMessage outputMsg = new HMIMessage();

            // command number
            data.Add(0x00);
            // Stop
            data.Add(0x01);

            inputMsg.DataField = data.ToArray();

            // call protocol, send the Stop command
            int result = m_Comm.SendWriteWithResponse((byte)EMI.ExtMsgInfDefines.Object.INIT_OBJECT, inputMsg, outputMsg, TimeoutInMs);

            if (result != (int)SendReceiveResults.Success)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns data read from device.
        /// </summary>
        /// <param name="device">Device number</param>
        /// <param name="deviceInformation">Output, device data, 1 <size> + <size> * 1 <data>. 0 size means not present.</param>
        /// <returns>True if success, false otherwise.</returns>
        public bool GetDeviceData(byte device, out List<byte> deviceInformation)
        {
            lock (this)
            {
                deviceInformation = new List<byte>();
                List<byte> data = new List<byte>();
                HMIMessage inputMsg = new HMIMessage();
                HMIMessage outputMsg = new HMIMessage();

                data.Add(0x00); // CmdNo
                data.Add(0x6); // get dev data
                data.Add(0x00); // reserved
                data.Add(device);  // device

                inputMsg.DataField = data.ToArray();

                int result = m_Comm.SendReceive((byte)EMI.ExtMsgInfDefines.Object.INIT_OBJECT, inputMsg, outputMsg, TimeoutInMs);

                if (result != (int)SendReceiveResults.Success)
                {
                    return false;
                }

                for (int i = 0; i < outputMsg.DataField.Length; i++)
                {
                    deviceInformation.Add(outputMsg.DataField[i]);
                }
            }
            return true;
        }
#region byte array conversion
		/// <summary>
		/// Read MTR from src starting at offset point, and store it in mtr.
		/// </summary>
		/// <param name="src">Message buffer as read from the device</param>
		/// <param name="offset">Offset of MTR field, bytes</param>
		/// <param name="mtr">MTR in internal format</param>
		/// <returns>True on success, false when insufficient buffer length</returns>
		public static bool readMtrFromBigEndianArray(IList<byte> src, int offset, clsMtr mtr)
		{
			if (src.Count < (offset + 6))
			{
				return false;
			}
			mtr.m_Module = (src[offset] << 8) + src[offset + 1];
			mtr.m_Table = (src[offset + 2] << 8) + src[offset + 3];
			mtr.m_Row = (src[offset + 4] << 8) + src[offset + 5];
			return true;
		}

        /// <summary>
        /// Reads a sint8_t number from given byte array.
        /// </summary>
        /// <param name="src">Array to read from</param>
        /// <param name="offset">Offset dst (bytes)</param>
        /// <param name="value">Value read</param>
        /// <returns>True on success</returns>
		public static bool readSint8FromBigEndianArray(IList<byte> src, int offset, out int value)
		{
			value = 0;
			if (src.Count < (offset + sizeof(byte)))
			{
				return false;
			}
			value = (Int16)(src[offset] << 8);
			value >>= 8;
			return true;
		}

        /// <summary>
		/// Reads a sint16_t number from given byte array.
		/// </summary>
		/// <param name="src">Array to read from</param>
		/// <param name="offset">Offset dst (bytes)</param>
		/// <param name="value">Value read</param>
        /// <returns>True on success</returns>
		public static bool readSint16FromBigEndianArray(IList<byte> src, int offset, out int value)
		{
            value = 0;
			if (src.Count < (offset + sizeof(Int16)))
			{
				return false;
			}
			value = src[offset + 1];
			value += src[offset] << 8;
			value = (Int16)value;
			return true;
		}

        /// <summary>
		/// Reads a sint32_t number from given byte array.
		/// </summary>
		/// <param name="src">Memory space</param>
		/// <param name="offset">Offset dst</param>
		/// <param name="value">Src value</param>
        /// <returns>True on success</returns>
        public static bool readSint32FromBigEndianArray(IList<byte> src, int offset, out int value)
        {
            value = 0;
            if (src.Count < (offset + sizeof(Int32)))
            {
                return false;
            }
            value = src[offset + 3];
            value += (src[offset + 2] << 8);
            value += (src[offset + 1] << 16);
            value += (src[offset] << 24);
            return true;
        }


        /// <summary>
        /// Reads a uint8_t number from given byte array.
        /// </summary>
        /// <param name="src">Memory space</param>
        /// <param name="offset">Offset dst</param>
        /// <param name="value">Src value</param>
        /// <returns>True on success</returns>
		public static bool readUint8FromBigEndianArray(IList<byte> src, int offset, out uint value)
		{
			value = 0;
			if (src.Count < (offset + sizeof(byte)))
			{
				return false;
			}
			value = src[offset];
			return true;
		}

        /// <summary>
		/// Reads a uint-16-t number from given byte array.
		/// </summary>
		/// <param name="src">Memory space</param>
		/// <param name="offset">Offset dst</param>
		/// <param name="value">Src value</param>
        /// <returns>True on success</returns>
        public static bool readUint16FromBigEndianArray(IList<byte> src, int offset, out uint value)
        {
            value = 0;
            if (src.Count < (offset + sizeof(UInt16)))
            {
                return false;
            }
            value = src[offset + 1];
            value += ((uint)src[offset] << (8 * 1));
            return true;
        }

        /// <summary>
		/// Reads a uint-32-t number from given byte array.
		/// </summary>
		/// <param name="src">Memory space</param>
		/// <param name="offset">Offset dst</param>
		/// <param name="value">Src value</param>
        /// <returns>True on success</returns>		
        public static bool readUint32FromBigEndianArray(IList<byte> src, int offset, out uint value)
        {
            value = 0;
            if (src.Count < (offset + sizeof(UInt32)))
            {
                return false;
            }
            value = src[offset + 3];
            value += ((uint)src[offset + 2] << (8 * 1));
            value += ((uint)src[offset + 1] << (8 * 2));
            value += ((uint)src[offset] << (8 * 3));
            return true;
        }

        public static bool readSint8FromLittleEndianArray(IList<byte> src, int offset, out int value)
        {
            return readSint8FromBigEndianArray(src, offset, out value);
        }

        public static bool readSint16FromLittleEndianArray(IList<byte> src, int offset, out int value)
        {
            value = 0;
            if (src.Count < (offset + sizeof(Int16)))
            {
                return false;
            }
            value = src[offset + 0];
            value += (src[offset + 1] << 8);
            value = (Int16)value;
            return true;
        }

        public static bool readSint32FromLittleEndianArray(IList<byte> src, int offset, out int value)
        {
            value = 0;
            if (src.Count < (offset + sizeof(Int32)))
            {
                return false;
            }
            value = src[offset + 0];
            value += (src[offset + 1] << 8);
            value += (src[offset + 2] << 16);
            value += (src[offset + 3] << 24);
            return true;
        }

        public static bool readUint8FromLittleEndianArray(IList<byte> src, int offset, out uint value)
        {
            return readUint8FromBigEndianArray(src, offset, out value);
        }

        public static bool readUint16FromLittleEndianArray(IList<byte> src, int offset, out uint value)
        {
            value = 0;
            if (src.Count < (offset + sizeof(UInt16)))
            {
                return false;
            }
            value = src[offset + 0];
            value += ((uint)src[offset + 1] << (8 * 1));
            return true;
        }

        public static bool readUint32FromLittleEndianArray(IList<byte> src, int offset, out uint value)
        {
            value = 0;
            if (src.Count < (offset + sizeof(UInt32)))
            {
                return false;
            }
            value = src[offset + 0];
            value += ((uint)src[offset + 1] << (8 * 1));
            value += ((uint)src[offset + 2] << (8 * 2));
            value += ((uint)src[offset + 3] << (8 * 3));
            return true;
        }
		
		/// <summary>
		/// Reads a UTF-8 string from a given byte array
		/// -with a known maximum size.
		/// </summary>
		/// <param name="src">Array to read from</param>
		/// <param name="offset">Offset dst (bytes)</param>
		/// <param name="maxByteSize">Maximum size for input</param>
		/// <param name="readBytes">Bytes read, if 0 failure</param>
		/// <param name="value">Value read</param>
		/// <returns>True if length of data is correct.</returns>
		public static bool readUTF8StringFromArray(IList<byte> src, int offset, int maxByteSize, out int readBytes, out string value)
		{
			value = "";
			if (maxByteSize > (src.Count - offset))
			{
				maxByteSize = src.Count - offset;
			}
			readBytes = 0;
			List<byte> bytes = new List<byte>();
			while (readBytes < maxByteSize)
			{
				try
				{
					if (src[offset + readBytes] != 0)
					{
						bytes.Add(src[offset + readBytes]);
					}
					else
					{
						// skip behind stop: next time readBytes += 1
						readBytes += 1;
						value = System.Text.Encoding.UTF8.GetString(bytes.ToArray());
						return true;
					}
				}
				catch (Exception)
				{
					return false;
				}
				readBytes += 1;
			}
			value = System.Text.Encoding.UTF8.GetString(bytes.ToArray());
			return true;
		}
        
        #region write to array
		public static bool writeUint8ToLittleEndianArray(IList<byte> dst, int offset, UInt32 value)
		{
			if((offset+sizeof(byte)) > dst.Count)
			{
				// target is too small
				return false;
			}
			dst[offset] = (byte)(value & (UInt32)0xff);
			return true;
		}
		
		public static bool writeUint16ToLittleEndianArray(IList<byte> dst, int offset, UInt32 value)
		{
			if((offset+sizeof(UInt16)) > dst.Count)
			{
				// target is too small
				return false;
			}
			dst[offset] = (byte)(value & (UInt32)0xff);
			dst[offset+1] = (byte)((value >> 8) & (UInt32)0xff);
			return true;
		}
		
		public static bool writeUint32ToLittleEndianArray(IList<byte> dst, int offset, UInt32 value)
		{
			if((offset+sizeof(UInt32)) > dst.Count)
			{
				// target is too small
				return false;
			}
			dst[offset] = (byte)(value & (UInt32)0xff);
			dst[offset+1] = (byte)((value >> 8) & (UInt32)0xff);
			dst[offset+2] = (byte)((value >> 16) & (UInt32)0xff);
			dst[offset+3] = (byte)((value >> 24) & (UInt32)0xff);
			return true;
		}

        public static bool writeSint8ToLittleEndianArray(IList<byte> dst, int offset, int value)
        {
            return writeUint8ToLittleEndianArray(dst, offset, (UInt32) value);
        }

        public static bool writeSint16ToLittleEndianArray(IList<byte> dst, int offset, int value)
        {
            return writeUint16ToLittleEndianArray(dst, offset, (UInt32) value);
        }

        public static bool writeSint32ToLittleEndianArray(IList<byte> dst, int offset, int value)
        {
            return writeUint32ToLittleEndianArray(dst, offset, (UInt32) value);
        }
		
        public static bool writeUint8ToBigEndianArray(IList<byte> dst, int offset, UInt32 value)
        {
            // No endianness issues with 8-bit writes
            return writeUint8ToLittleEndianArray(dst, offset, value);
        }

        public static bool writeUint16ToBigEndianArray(IList<byte> dst, int offset, UInt32 value)
        {
            if ((offset + sizeof(UInt16)) > dst.Count)
            {
                // target is too small
                return false;
            }
            dst[offset+1] = (byte)(value & (UInt32)0xff);
            dst[offset] = (byte)((value >> 8) & (UInt32)0xff);
            return true;
        }

        public static bool writeUint32ToBigEndianArray(IList<byte> dst, int offset, UInt32 value)
        {
            if ((offset + sizeof(UInt32)) > dst.Count)
            {
                // target is too small
                return false;
            }
            dst[offset+3] = (byte)(value & (UInt32)0xff);
            dst[offset+2] = (byte)((value >> 8) & (UInt32)0xff);
            dst[offset+1] = (byte)((value >> 16) & (UInt32)0xff);
            dst[offset+0] = (byte)((value >> 24) & (UInt32)0xff);
            return true;
        }

        public static bool writeSint8ToBigEndianArray(IList<byte> dst, int offset, int value)
        {
            return writeUint8ToBigEndianArray(dst, offset, (UInt32)value);
        }

        public static bool writeSint16ToBigEndianArray(IList<byte> dst, int offset, int value)
        {
            return writeUint16ToBigEndianArray(dst, offset, (UInt32)value);
        }

        public static bool writeSint32ToBigEndianArray(IList<byte> dst, int offset, int value)
        {
            return writeUint32ToBigEndianArray(dst, offset, (UInt32)value);
        }

        #endregion // write to array
        #region Write to host endian and read from host endian

        public bool readSint8FromHostEndianArray(IList<byte> src, int offset, out int value)
        {
            if (this.hostIsLitttleEndian)
            {
                return readSint8FromLittleEndianArray(src, offset, out value);
            }
            else
            {
                return readSint8FromBigEndianArray(src, offset, out value);
            }
        }

        public bool readSint16FromHostEndianArray(IList<byte> src, int offset, out int value)
        {
            if (this.hostIsLitttleEndian)
            {
                return readSint16FromLittleEndianArray(src, offset, out value);
            }
            else
            {
                return readSint16FromBigEndianArray(src, offset, out value);
            }
        }

        public bool readSint32FromHostEndianArray(IList<byte> src, int offset, out int value)
        {
            if (this.hostIsLitttleEndian)
            {
                return readSint32FromLittleEndianArray(src, offset, out value);
            }
            else
            {
                return readSint32FromBigEndianArray(src, offset, out value);
            }
        }


        public bool readUint8FromHostEndianArray(IList<byte> src, int offset, out uint value)
        {
            if (this.hostIsLitttleEndian)
            {
                return readUint8FromLittleEndianArray(src, offset, out value);
            }
            else
            {
                return readUint8FromBigEndianArray(src, offset, out value);
            }
        }

        public bool readUint16FromHostEndianArray(IList<byte> src, int offset, out uint value)
        {
            if (this.hostIsLitttleEndian)
            {
                return readUint16FromLittleEndianArray(src, offset, out value);
            }
            else
            {
                return readUint16FromBigEndianArray(src, offset, out value);
            }
        }
		
		public bool readUint32FromHostEndianArray(IList<byte> src, int offset, out uint value)
		{
			if(this.hostIsLitttleEndian)
			{
				return readUint32FromLittleEndianArray(src, offset, out value);
			}
			else
			{
				return readUint32FromBigEndianArray(src, offset, out value);
			}
		}

        public bool readFromArrayAsString(IList<byte> src, int offset, uint typeNo, out string value)
        {
            bool success = false;
            uint tmpUint = 0;
            int tmpInt = 0;
            value = "Unknown type:" + typeNo;
            switch (typeNo)
            {
                case 1:
                case 6:
                case 17:
                    success = readUint8FromHostEndianArray(src, offset, out tmpUint);
                    value = tmpUint.ToString();
                    break;
                case 2:
                    success = readSint8FromHostEndianArray(src, offset, out tmpInt);
                    value = tmpInt.ToString();
                    break;
                case 3:
                    success = readSint16FromHostEndianArray(src, offset, out tmpInt);
                    value = tmpInt.ToString();
                    break;
                case 4:
                case 10:
                    success = readSint32FromHostEndianArray(src, offset, out tmpInt);
                    value = tmpInt.ToString();
                    break;
                case 7:
                case 18:
                    success = readUint16FromHostEndianArray(src, offset, out tmpUint);
                    value = tmpUint.ToString();
                    break;
                case 8:
                case 19:
                    success = readUint32FromHostEndianArray(src, offset, out tmpUint);
                    value = tmpUint.ToString();
                    break;
                case 5:
                case 9:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 20:
                    break;
                default:
                    // STRING[LEN]
                    if ((typeNo > 800)
                         && (typeNo <= 899))
                    {
                        int len = (int)(typeNo - 800);
                        int readBytes;
                        success = readUTF8StringFromArray(src, offset, len, out readBytes, out value);
                    }
                    break;
            }
            return success;
        }

        public bool writeSint8ToHostEndianArray(IList<byte> dst, int offset, int value)
        {
            if (this.hostIsLitttleEndian)
            {
                return writeSint8ToLittleEndianArray(dst, offset, value);
            }
            else
            {
                return writeSint8ToBigEndianArray(dst, offset, value);
            }
        }

        public bool writeSint16ToHostEndianArray(IList<byte> dst, int offset, int value)
        {
            if (this.hostIsLitttleEndian)
            {
                return writeSint16ToLittleEndianArray(dst, offset, value);
            }
            else
            {
                return writeSint16ToBigEndianArray(dst, offset, value);
            }
        }

        public bool writeSint32ToHostEndianArray(IList<byte> dst, int offset, int value)
        {
            if (this.hostIsLitttleEndian)
            {
                return writeSint32ToLittleEndianArray(dst, offset, value);
            }
            else
            {
                return writeSint32ToBigEndianArray(dst, offset, value);
            }
        }

        public bool writeUint8ToHostEndianArray(IList<byte> dst, int offset, uint value)
        {
            if (this.hostIsLitttleEndian)
            {
                return writeUint8ToLittleEndianArray(dst, offset, value);
            }
            else
            {
                return writeUint8ToBigEndianArray(dst, offset, value);
            }
        }

        public bool writeUint16ToHostEndianArray(IList<byte> dst, int offset, uint value)
        {
            if (this.hostIsLitttleEndian)
            {
                return writeUint16ToLittleEndianArray(dst, offset, value);
            }
            else
            {
                return writeUint16ToBigEndianArray(dst, offset, value);
            }
        }

        public bool writeUint32ToHostEndianArray(IList<byte> dst, int offset, uint value)
        {
            if (this.hostIsLitttleEndian)
            {
                return writeUint32ToLittleEndianArray(dst, offset, value);
            }
            else
            {
                return writeUint32ToBigEndianArray(dst, offset, value);
            }
        }

        #endregion // write to host endian
        #endregion // byte array conversion
        #region Private

        /// <summary>
        /// Read input/output/parameter/input analog mode data value
        /// </summary>
        /// <param name="slot">Slot number</param>
        /// <param name="table">Table: either DIGITAL_IN, ANALOG_IN, DIGITAL_OUT, ANALOG_OUT, PARAMETER or INPUT_ANALOG_MODE</param>
        /// <param name="command">Command byte</param>
        /// <param name="entry">Table entry</param>
        /// <param name="data">Data read</param>
        /// <returns>True if success, false if communication error or response other than OK received.</returns>
        private bool readIOValueInternal(E_SlotNum slot, E_IOTableNum table, byte command, int entry, out byte[] data)
        {
            data = null;

            List<byte> inData = new List<byte>();
            HMIMessage inputMsg = new HMIMessage();
            HMIMessage outputMsg = new HMIMessage();

            inData.Add((byte)slot);
            inData.Add((byte)table);
            inData.Add(command);
            inData.Add((byte)entry);

            inputMsg.DataField = inData.ToArray();

            int result = m_Comm.SendReceive(33, inputMsg, outputMsg, TimeoutInMs);

            if (result != (int)SendReceiveResults.Success)
            {
                return false;
            }
            if (outputMsg.DataField.Length < 2 || outputMsg.DataField[0] != (int)EMI.ExtMsgInfDefines.ErrorCode.ERR_OK)
            {
                return false;
            }
            data = new byte[outputMsg.DataField.Length - 1];
            // Data values begin at data[1] (data[0] contains error code)
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = outputMsg.DataField[i + 1];
            }


            return true;
        }

        /// <summary>
        /// Write input/output/parameter/input_analog_mode data values
        /// </summary>
        /// <param name="slot">Slot number</param>
        /// <param name="table">Table: either DIGITAL_IN_START, ANALOG_IN_START, DIGITAL_OUT_START, ANALOG_OUT_START, PARAMETER_START or INPUT_ANALOG_MODE</param>
        /// <param name="command">Command byte</param>
        /// <param name="entry">Entry of the data table</param>
        /// <param name="data">Data written</param>
        /// <returns>True if success, false if communication error or response other than OK received.</returns>
        private bool writeIOValueInternal(E_SlotNum slot, E_IOTableNum table, byte command, int entry, IList<byte> data)
        {
            List<byte> inData = new List<byte>();
            HMIMessage inputMsg = new HMIMessage();
            HMIMessage outputMsg = new HMIMessage();

            inData.Add((byte)slot);
            inData.Add((byte)table);
            inData.Add(command);
            inData.Add((byte)entry);

            for (int i = 0; i < data.Count; i++)
            {
                inData.Add(data[i]);
            }

            inputMsg.DataField = inData.ToArray();

            int result = m_Comm.SendWriteWithResponse(33, inputMsg, outputMsg, TimeoutInMs);

            if (result != (int)SendReceiveResults.Success)
            {
                return false;
            }
            if (outputMsg.DataField.Length < 1 || outputMsg.DataField[0] != (int)EMI.ExtMsgInfDefines.ErrorCode.ERR_OK)
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// Adds MTR to given message buffer
		/// </summary>
		/// <param name="destination">Targeted byte array</param>
		/// <param name="mtr">MTR tag</param>
		private void addMtrToBigEndianArray(IList<byte> destination, clsMtr mtr)
		{
			destination.Add((byte)( mtr.m_Module >> 8));
			destination.Add((byte)( mtr.m_Module));
			
			destination.Add((byte)( mtr.m_Table >> 8));
			destination.Add((byte)( mtr.m_Table));
			
			destination.Add((byte)( mtr.m_Row >> 8));
			destination.Add((byte)( mtr.m_Row));
		}

        #endregion // private
	}
}
