using System;
using System.Collections;
using System.Collections.Generic;

namespace HMI
{
    /// <summary>
    /// Types of messages in HMI protocol
    /// </summary>
    public enum HMIMessageTypes
    {
        /// <summary>
        /// These are the values stored in HMIMessage.Type. The wire uses HMIMessageOperators
        /// instead, and both parse directions map between them.
        /// </summary>
        HMIMSG_READ = 0,
        HMIMSG_WRITE = 1,
        HMIMSG_WRITE_WITH_RESPONSE = 2,
        HMIMSG_ANSWER = 3
    }

    /// <summary>
    /// Class for parsing HMIMessage to network frames and vice versa
    /// </summary>
    class HMIMessageService
    {
        /// <summary>
        /// Payload bytes per non-last block. Zero makes the block count division in
        /// ParseHMIMessageToFrames throw DivideByZeroException.
        /// </summary>
        private uint m_MaxBlockDataSize;
        private bool m_2bitCounterOn = true;
        /// <summary>
        /// Sequence value 0-3, ORed into byte 0 of each outgoing frame. It advances once per frame
        /// built, whether or not that frame is sent.
        /// </summary>
        private byte m_twoBitSendCounter = 0;

        private App.ChecksumCalculator ChecksumCalculator = new App.ChecksumCalculator();

        #region Public Methods

        /// <summary>
        /// Constructor.
        /// The maximum size of payload data per block should be known beforehand;
        /// this leads to comparison operations needed for detection of the right
        /// byte to be used for operator identification. The same goes for the SDP sequence
        /// bits in byte 3, if enabled. Also the maximum payload size per block message
        /// is needed beforehand, as the Last Block message can be of an arbitrary size.
        /// </summary>
        public HMIMessageService(uint MaxBlockDataSize)
        {
            this.m_MaxBlockDataSize = MaxBlockDataSize;
        }
  
        /// <summary>
        /// Parse HMIMessage to HMIFrames
        /// </summary>
        /// <param name="HMImessage">
        /// HMIMessage to be parsed
        /// </param>
        /// <returns>
        /// List of byte arrays that were created. Every element is one complete HMI-frame
        /// that can be transmitted.
        /// </returns>
        public ArrayList ParseHMIMessageToFrames(HMIMessage HMImessage)
        {
            // Frames come out in send order. The first carries the operator and Object, later ones
            // carry BLOCK with index 1, 2, and so on. Non-last frames end in DLE ETB, the last in
            // DLE ETX.
            ArrayList hmiFrames = new ArrayList();

            byte[] hmiFrame;
            byte[] hmicomplete;
            byte[] lastBlockBytes;
            byte[] checksumCalcArray;

            byte checksum;
            byte counter;
            byte hmiMessageType = 0;
            byte messageBlockCount;


            // An unmatched Type leaves the operator byte at 0x00, the same value as
            // HMI_OPER_BLOCK.
            switch (HMImessage.Type)
            {
                case (byte)HMIMessageTypes.HMIMSG_WRITE:
                    hmiMessageType = (byte)HMIMessageOperators.HMI_OPER_WRITE;
                    break;
                case (byte)HMIMessageTypes.HMIMSG_WRITE_WITH_RESPONSE:
                    hmiMessageType = (byte)HMIMessageOperators.HMI_OPER_WRITE_WITH_RESPONSE;
                    break;
                case (byte)HMIMessageTypes.HMIMSG_READ:
                    hmiMessageType = (byte)HMIMessageOperators.HMI_OPER_READ;
                    break;
                case (byte)HMIMessageTypes.HMIMSG_ANSWER:
                    hmiMessageType = (byte)HMIMessageOperators.HMI_OPER_ANSWER;
                    break;
            }
            // Worked count: 20 bytes at 8 per block gives 2 here, then 3 below (8, 8, 4), while 16
            // bytes stays at 2. Convert.ToByte throws OverflowException above 255 blocks.
            messageBlockCount = Convert.ToByte(HMImessage.DataField.Length / m_MaxBlockDataSize);
            // If message size is smaller than maximum block size
            //
            if (messageBlockCount == 0)
            {
                // Payloads of up to one block, including empty ones, travel as a single last-block
                // frame.
                messageBlockCount = 1;
            }
            // If length of message is not a multiple of maximum block size
            // and message block count is not zero
            //
            if ((messageBlockCount * m_MaxBlockDataSize) < (HMImessage.DataField.Length) &&
                HMImessage.DataField.Length % (messageBlockCount * m_MaxBlockDataSize) != 0)
            {
                messageBlockCount += 1;
            }

            // Parse all HMI blocks
            //
            for (counter = 1; counter <= messageBlockCount; counter++)
            {
                if (counter != messageBlockCount) // not last expected block: must be BLOCK
                {
                    // Non-last blocks always carry exactly m_MaxBlockDataSize payload bytes, plus
                    // the operator and object/index bytes.
                    checksumCalcArray = new byte[m_MaxBlockDataSize + 2];

                    if (counter == 1)
                    {
                        checksumCalcArray[0] = hmiMessageType;
                        checksumCalcArray[1] = (byte)HMImessage.Object;
                    }
                    else
                    {
                        checksumCalcArray[0] = (byte)HMIMessageOperators.HMI_OPER_BLOCK;
                        // The block index is counter - 1 as a byte. The receiver requires these to
                        // run 1, 2, and so on, in order.
                        checksumCalcArray[1] = (byte)(counter - 1);
                    }
                    Array.Copy(HMImessage.DataField,
                        ((counter - 1) * (checksumCalcArray.Length - 2)),
                        checksumCalcArray,
                        2,
                        checksumCalcArray.Length - 2);

                    // The counter must be ORed into byte 0 before the checksum so the checksum
                    // covers it. Operator values keep bits 0-2 clear for it.
                    Add2bitCounter(ref checksumCalcArray);
                    // The checksum covers only the unstuffed operator, object/index and payload
                    // bytes, not the DLE STX or DLE ETB framing.
                    checksum = ChecksumCalculator.ComputeChecksum(checksumCalcArray, (uint)checksumCalcArray.Length);

                    // Stuffing after the checksum keeps the checksum over the raw data. Stuffing
                    // may return the same array.
                    checksumCalcArray = AddExtraDLEs(checksumCalcArray);
                    // Five extra bytes: DLE STX before, and DLE ETB/ETX plus the checksum after.
                    // With 8 payload bytes and no DLEs, 10 bytes become a 15-byte frame.
                    hmiFrame = new byte[checksumCalcArray.Length + 5];
                    Array.Copy(checksumCalcArray, 0, hmiFrame, 2, checksumCalcArray.Length);
                    hmiFrame[0] = (byte)(HMISpecificCharacters.DLE);
                    hmiFrame[1] = (byte)(HMISpecificCharacters.STX);
                    hmiFrame[hmiFrame.Length - 3] = (byte)(HMISpecificCharacters.DLE);
                    hmiFrame[hmiFrame.Length - 2] = (byte)(HMISpecificCharacters.ETB);
                    // The checksum byte follows the trailer and is not DLE-stuffed.
                    hmiFrame[hmiFrame.Length - 1] = checksum;

                    hmiFrames.Add(hmiFrame);
                }
                else // Last block
                {
                    // Remainder plus 2 header bytes: 20 bytes at 8 per block gives 20 - 16 + 2 =
                    // 6.
                    lastBlockBytes = new byte[HMImessage.DataField.Length -
                        ((messageBlockCount - 1) * m_MaxBlockDataSize) + 2];

                    if (counter == 1)
                    {
                        lastBlockBytes[0] = hmiMessageType;
                        lastBlockBytes[1] = (byte)HMImessage.Object;
                    }
                    else
                    {
                        lastBlockBytes[0] = (byte)HMIMessageOperators.HMI_OPER_BLOCK;
                        lastBlockBytes[1] = (byte)(counter - 1);
                    }
                    Array.Copy(
                        HMImessage.DataField,
                        ((counter - 1) * m_MaxBlockDataSize),
                        lastBlockBytes,
                        2,
                        lastBlockBytes.Length - 2);

                    Add2bitCounter(ref lastBlockBytes);
                    checksum = ChecksumCalculator.ComputeChecksum(lastBlockBytes, (uint)lastBlockBytes.Length);

                    lastBlockBytes = AddExtraDLEs(lastBlockBytes);
                    hmicomplete = new byte[lastBlockBytes.Length + 5];
                    Array.Copy(lastBlockBytes, 0, hmicomplete, 2, lastBlockBytes.Length);
                    hmicomplete[0] = (byte)(HMISpecificCharacters.DLE);
                    hmicomplete[1] = (byte)(HMISpecificCharacters.STX);
                    hmicomplete[hmicomplete.Length - 3] = (byte)(HMISpecificCharacters.DLE);
                    hmicomplete[hmicomplete.Length - 2] = (byte)(HMISpecificCharacters.ETX);
                    hmicomplete[hmicomplete.Length - 1] = checksum;

                    hmiFrames.Add(hmicomplete);
                }
            }

            return hmiFrames;
        }

        /// <summary>
        /// Retrieve type of parsed frame
        /// </summary>
        /// <param name="byHMIMessageBlock">
        /// Frame that was parsed by GetNextFrame
        /// </param>
        /// <returns>
        /// Type of frame (ACK, NAK, block etc.)
        /// </returns>
        public int GetHMIFrameType(byte[] byHMIMessageBlock)
        {
            // Bytes 2 and 3 are read before any length check, so an STX frame needs at least 4
            // bytes. Frames from GetNextFrame meet this.
            HMIFrameTypes HMIMessageType;

            if (byHMIMessageBlock[0] != (byte)HMISpecificCharacters.DLE)
            {
                return (int)HMIFrameTypes.UNKNOWN;
            }

            switch (byHMIMessageBlock[1])
            {
                case (byte)HMISpecificCharacters.ACK:
                    HMIMessageType = HMIFrameTypes.ACK;
                    break;
                case (byte)HMISpecificCharacters.NAK:
                    HMIMessageType = HMIFrameTypes.NAK;
                    break;

                case (byte)HMISpecificCharacters.STX:
                    // frame is "NULL M-type" - HMI wants message type
                    if ((byHMIMessageBlock[2] & 0xF0) == 0x80 &&
                        byHMIMessageBlock[3] == 0x00)
                    {
                        // 8 and 7 are the lengths built by GenerateNullMMessage and
                        // GenerateNullNXMessage.
                        if (byHMIMessageBlock.Length == 8)
                        {
                            HMIMessageType = HMIFrameTypes.NULL_M;
                        }
                        // frame is "NULL NX-type" - HMI wants platform type
                        else if (byHMIMessageBlock.Length == 7)
                        {
                            HMIMessageType = HMIFrameTypes.NULL_NX;
                        }
                        else
                        {
                            HMIMessageType = HMIFrameTypes.UNKNOWN;
                        }
                    }
                    else if (byHMIMessageBlock[byHMIMessageBlock.Length - 2] ==
                        (byte)HMISpecificCharacters.ETB)
                    {
                        HMIMessageType = HMIFrameTypes.BLOCK;
                    }
                    else if (byHMIMessageBlock[byHMIMessageBlock.Length - 2] ==
                        (byte)HMISpecificCharacters.ETX)
                    {
                        HMIMessageType = HMIFrameTypes.LAST_BLOCK;
                    }
                    else
                    {
                        HMIMessageType = HMIFrameTypes.UNKNOWN;
                    }
                    break;
                default:
                    HMIMessageType = HMIFrameTypes.UNKNOWN;
                    break;
            }

            return (int)HMIMessageType;
        }

        /// <summary>
        /// Retrieve the next complete frame from received data
        /// </summary>
        /// <param name="messageBuffer">
        /// Binary data list containing the message buffer to be parsed
        /// </param>
        /// <param name="HMIFrame">
        /// If next frame was found, binary data is stored in this parameter
        /// </param>
        /// <returns>
        /// HMIFrameParserCodes enum
        /// </returns>
        public int GetNextFrame(List<byte> messageBuffer, ref byte[] HMIFrame)
        {
            // Bytes are consumed from the front of messageBuffer as frames are found or garbage is
            // skipped. The caller keeps appending received bytes and calls again.
            if (messageBuffer.Count < 2)
            {
                return (int)HMIFrameParserCodes.FrameNotComplete;
            }

            // Drops leading bytes until a DLE heads the buffer. The loop condition is always true,
            // so the loop ends only at the break or when the buffer empties, which reports
            // FrameError after everything has been discarded.
            do
            {
                if (messageBuffer.Count == 0)
                {
                    return (int)HMIFrameParserCodes.FrameError;
                }

                //unneeded chars in front, remove these!
                if (messageBuffer[0] == (byte)HMISpecificCharacters.DLE)
                    break;
                // Remove by value deletes the first equal element, which is this head byte.
                messageBuffer.Remove(messageBuffer[0]);

            } while (messageBuffer.Count >= 0);

            if (messageBuffer.Count < 2)
            {
                return (int)HMIFrameParserCodes.FrameNotComplete;
            }
            
            //ACK or NAK found --> extract these two chars
            if (messageBuffer[1] == (byte)HMISpecificCharacters.ACK ||
                messageBuffer[1] == (byte)HMISpecificCharacters.NAK)
            {
                // ACK and NAK are bare two-byte frames with no checksum.
                int framelength = 2;
                HMIFrame = new byte[framelength];
  
                for (int i = 0; i < framelength; i++)
                {
                    HMIFrame[i] = messageBuffer[i];
                }
                
                for (int i = 0; i < framelength; i++)
                {
                    messageBuffer.Remove(messageBuffer[0]);
                }

                return (int)HMIFrameParserCodes.FrameComplete;
            }
                 
            // Messages have at least 7 chars. If less than this, then packet
            // is not yet complete
            //
            if (messageBuffer.Count < 7)
            {
                return (int)HMIFrameParserCodes.FrameNotComplete;
            }

            // Toggles on every DLE after STX and is not reset by other bytes. Stuffed DLE pairs
            // cancel out, so an ETX or ETB body byte ends the frame only after an unpaired DLE.
            bool isDLE2 = false;

            if (messageBuffer[1] == (byte)HMISpecificCharacters.STX)
            {
                for (int index = 2; index < messageBuffer.Count; index++)
                {
                    if (messageBuffer[index] == (byte)(HMISpecificCharacters.DLE))
                    {
                        isDLE2 = !isDLE2;
                    }

                    if (messageBuffer[index] == (byte)HMISpecificCharacters.ETX ||
                        messageBuffer[index] == (byte)HMISpecificCharacters.ETB)
                    {
                        // index + 2 includes the checksum byte after the terminator, which must
                        // already be in the buffer. Example: DLE STX 80 00 DLE ETX cs ends at
                        // index 5, giving length 7.
                        if (isDLE2 == true && messageBuffer.Count >= index + 2)
                        {
                            int framelength = index + 2;
                            HMIFrame = new byte[framelength];

                            for (int i = 0; i < framelength; i++)
                            {
                                HMIFrame[i] = messageBuffer[i];
                            }
                            for (int i = 0; i < framelength; i++)
                            {
                                messageBuffer.Remove(messageBuffer[0]);
                            }

                            // Unstuffing happens after extraction. The stored frame holds raw body
                            // bytes but keeps its DLE STX header and three-byte trailer.
                            HMIFrame = RemoveExtraDLEs(HMIFrame);

                            return (int)HMIFrameParserCodes.FrameComplete;
                        }
                    }
                }

                // Nothing is removed, so the next call rescans the same bytes from the DLE.
                return (int)HMIFrameParserCodes.FrameNotComplete;
            }
            else
            {
                // Clear 2 chars in case we found ourselves with a frame
                // that had a start other than STX
                //
                for (int i = 0; i < 2; i++)
                {
                    messageBuffer.Remove(messageBuffer[0]);
                }

                return (int)HMIFrameParserCodes.FrameError;
            }
        }

        /// <summary>
        /// Take received frames as parameter and parse them to
        /// repective HMIMessage
        /// </summary>
        /// <param name="HMIFrames">
        /// Binary data containing frames that are to be converted to HMIMessage
        /// </param>
        /// <returns>
        /// HMIMessage containing only the payload from the frames given as
        /// a parameter
        /// </returns>
        public HMIMessage ParseHMIFramesToMessage(List<byte[]> HMIFrames)
        {
            // HMIFrames is always cleared before returning. The result is null for a null or short
            // frame, or for an out-of-order block index. An empty list yields a message whose
            // DataField is left null.
            HMIMessage result = new HMIMessage();
            byte[] frameData;
            int totalFrames = 0;

            uint currentBlockNumber = 0;
            uint expectedBlockNumber = 0;
            uint totalPayloadCount = 0;

            int remaining;

            // figurate out the total payload amount

            for (remaining = 0; remaining < HMIFrames.Count; remaining++)
            {
                // Each unstuffed frame has 7 framing bytes: DLE STX, operator, object/index, DLE,
                // ETB/ETX, checksum. A 15-byte frame therefore holds 8 payload bytes.
                if (HMIFrames[remaining] == null || HMIFrames[remaining].Length < 7)
                {
                    HMIFrames.Clear();
                    return null;
                }
                totalPayloadCount += (uint)(HMIFrames[remaining].Length - 7);
            }

            byte[] entirePayload = new byte[totalPayloadCount];

            totalFrames = HMIFrames.Count;

            // extract the type, object information and payload

            foreach (byte[] currentFrame in HMIFrames)
            {
                frameData = currentFrame;

                if (expectedBlockNumber == 0)
                {
                    // The 0xF0 mask strips the 2-bit counter. An unmatched nibble leaves Type at
                    // 0, which equals HMIMSG_READ.
                    switch ((byte)(frameData[2] & 0xF0))
                    {
                        case 0x80:
                            result.Type = (byte)HMIMessageTypes.HMIMSG_WRITE;
                            break;
                        case 0xA0:
                            result.Type = (byte)HMIMessageTypes.HMIMSG_WRITE_WITH_RESPONSE;
                            break;
                        case 0x40:
                            result.Type = (byte)HMIMessageTypes.HMIMSG_READ;
                            break;
                        case 0xC0:
                            result.Type = (byte)HMIMessageTypes.HMIMSG_ANSWER;
                            break;
                    }
                    // Only in the first frame is byte 3 the Object. In later frames it is the
                    // block index.
                    result.Object = (byte)frameData[3];
                }
                else
                {
                    // Frames must arrive in send order, with indexes 1, 2, and so on.
                    if (frameData[3] != expectedBlockNumber)
                    {
                        HMIFrames.Clear();
                        return null;
                    }
                }
                // Copies bytes 4 through Length - 4, skipping the trailer DLE, the terminator and
                // the checksum.
                for (remaining = 4; remaining < frameData.Length - 3; remaining++)
                {
                    entirePayload[currentBlockNumber++] = (byte)frameData[remaining];
                }

                expectedBlockNumber++;

                totalFrames--;

                if (totalFrames <= 0)
                {
                    result.DataField = entirePayload;

                    break;
                }
            }

            HMIFrames.Clear();

            return result;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Add extra DLE to protect actual DLE character and differentiate from sent messages
        /// </summary>
        /// <param name="inArray">
        /// Array of bytes where extra DLE characters should be appended
        /// </param>
        /// <returns>
        /// new array of bytes
        /// </returns>
        private byte[] AddExtraDLEs(byte[] inArray)
        {
            // Doubles every DLE, including any in the operator and object bytes. Example: 80 10 05
            // becomes 80 10 10 05. Returns the input array itself when it holds no DLE.
            uint countDLEs = 0;

            foreach (byte b in inArray)
            {
                if (b == (byte)HMISpecificCharacters.DLE)
                {
                    countDLEs++;
                }
            }

            if (countDLEs == 0)
            {
                return inArray;
            }
            
            byte[] outArray = new byte[inArray.Length + countDLEs];

            uint outIndex = 0;

            for (int i = 0; i < inArray.Length; i++)
            {
                outArray[outIndex++] = inArray[i];

                if (inArray[i] == (byte)HMISpecificCharacters.DLE)
                {
                    outArray[outIndex++] = inArray[i];
                }
            }

            return outArray;
        }

        /// <summary>
        /// Remove extra DLE characters to achieve original data
        /// </summary>
        /// <param name="inArray">
        /// Array to be parsed
        /// </param>
        /// <returns>
        /// new array of bytes
        /// </returns>
        private byte[] RemoveExtraDLEs(byte[] inArray)
        {
            // Only bytes between the DLE STX header and the DLE, ETB/ETX, checksum trailer are
            // unstuffed. Framing bytes are copied unchanged.
            uint countDLEs = 0;

            for (int i = 2; i < inArray.Length - 3; i++)
            {
                if (inArray[i] == (byte)HMISpecificCharacters.DLE)
                {
                    countDLEs++;
                }
            }

            if (countDLEs == 0)
            {
                return inArray;
            }

            // Sizing assumes every two DLEs collapse into one. Example: DLE STX 80 10 10 05 DLE
            // ETX cs (9 bytes) becomes 8 bytes.
            countDLEs = (uint)(countDLEs / 2);

            byte[] outArray = new byte[inArray.Length - countDLEs];
            byte lastByte = (byte)0x00;
            uint outIndex = 0;

            // If fewer pairs collapse than the sizing expects, as with two separated DLEs, the
            // write past outArray throws and the frame is returned still stuffed.
            try
            {

                for (int i = 0; i < inArray.Length; i++)
                {
                    outArray[outIndex++] = inArray[i];

                    if (i < 2 || i >= inArray.Length - 3)
                        continue;

                    if (inArray[i] == (byte)HMISpecificCharacters.DLE)
                    {
                        if (lastByte == (byte)HMISpecificCharacters.DLE)
                        {
                            // Stepping back drops the second DLE of a pair. Resetting lastByte
                            // makes a third DLE start a new pair.
                            outIndex--;
                            lastByte = (byte)0x00;
                            continue;
                        }
                    }

                    lastByte = inArray[i];
                }
                return outArray;
            }
            catch (Exception e)
            {
                String msg = e.Message;

                return inArray;
            }
        }

        /// <summary>
        /// Generate Acknowledge message in HMI protocol
        /// </summary>
        /// <returns>
        /// bytes that can be sent as a message
        /// </returns>
        public byte[] GenerateAckMessage()
        {
            byte[] hmiFrame = new byte[2];
            
            hmiFrame[0] = (byte)(HMISpecificCharacters.DLE);
            hmiFrame[1] = (byte)(HMISpecificCharacters.ACK);
            
            return hmiFrame;
        }

        /// <summary>
        /// Generate Negative Acknowledge message in HMI protocol
        /// </summary>
        /// <returns>
        /// bytes that can be sent as a message
        /// </returns>
        public byte[] GenerateNakMessage()
        {
            byte[] hmiFrame = new byte[2];

            hmiFrame[0] = (byte)(HMISpecificCharacters.DLE);
            hmiFrame[1] = (byte)(HMISpecificCharacters.NAK);

            return hmiFrame;
        }

        /// <summary>
        /// Generate NULL M message (request device type message)
        /// in HMI protocol
        /// </summary>
        /// <returns>
        /// bytes that can be sent as a message
        /// </returns>
        public byte[] GenerateNullMMessage()
        {
            byte[] msg = new byte[3];
            byte[] frame = new byte[8];
            byte checksum;

            // Body bytes are fixed, and even with the counter ORed in (0x84-0x87) none equals DLE,
            // so no stuffing is needed. GetHMIFrameType takes this 8-byte length as NULL_M.
            msg[0] = 0x80;
            msg[1] = 0x00;
            msg[2] = 0x00;

            // This consumes one step of the send counter, like any data frame.
            Add2bitCounter(ref msg);
            checksum = ChecksumCalculator.ComputeChecksum(msg, (uint)msg.Length);

            frame[0] = (byte)(HMISpecificCharacters.DLE);
            frame[1] = (byte)(HMISpecificCharacters.STX);
            frame[2] = msg[0];
            frame[3] = msg[1];
            frame[4] = msg[2];
            frame[5] = (byte)(HMISpecificCharacters.DLE);
            frame[6] = (byte)(HMISpecificCharacters.ETX);
            frame[7] = checksum;

            return frame;
        }

        /// <summary>
        /// Generate NULL NX message (request platform type message)
        /// in HMI protocol
        /// </summary>
        /// <returns>
        /// bytes that can be sent as a message
        /// </returns>
        public byte[] GenerateNullNXMessage()
        {
            byte[] msg = new byte[2];
            byte[] frame = new byte[7];
            byte checksum;

            msg[0] = 0x80;
            msg[1] = 0x00;

            // No 2-bit counter is added, so this frame leaves the send sequence unchanged. Its
            // 7-byte length marks it as NULL_NX.
            checksum = ChecksumCalculator.ComputeChecksum(msg, (uint)msg.Length);

            frame[0] = (byte)(HMISpecificCharacters.DLE);
            frame[1] = (byte)(HMISpecificCharacters.STX);
            frame[2] = 0x80;
            frame[3] = 0x00;
            frame[4] = (byte)(HMISpecificCharacters.DLE);
            frame[5] = (byte)(HMISpecificCharacters.ETX);
            frame[6] = checksum;

            return frame;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Increase protocol send counter (cyclic 0-3)
        /// </summary>
        private void IncreaseTwoBitSendCounter()
        {
            m_twoBitSendCounter++;
            if (m_twoBitSendCounter >= 3 + 1)
            {
                m_twoBitSendCounter = 0;
            }
        }

        /// <summary>
        /// Decrease protocol send counter (cyclic 0-3)
        /// </summary>
        private void DecreaseTwoBitSendCounter()
        {
            m_twoBitSendCounter--;
            if (m_twoBitSendCounter < 0)
            {
                m_twoBitSendCounter = 3;
            }
        }

        /// <summary>
        /// Add sequence for modified 2-bit Data Synchronisation Protocol
        /// </summary>
        /// <param name="message">
        /// 2-bit Data Synchronisationprotocol is added to this data
        /// </param>
        private void Add2bitCounter(ref byte[] message)
        { 
            // Bit 2 is the counter flag and bits 0-1 carry the sequence. Byte 0 must have bits 0-2
            // clear, or the OR merges with them. Every call advances the counter.
            if (m_2bitCounterOn)
            {
                // set 2-bit counter on
                message[0] |= 0x04;
                // add the sequence index
                message[0] |= (byte)m_twoBitSendCounter;

                // next time the sequence should be different from what we current send
                IncreaseTwoBitSendCounter();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// 2-bit Data Synchronisation Protocol control flag
        /// </summary>
        public bool TwoBitCounterOn
        {
            get { return m_2bitCounterOn; }
            set { this.m_2bitCounterOn = value; }
        }

        /// <summary>
        /// Maximum data size for one block.
        /// Most HMI supported PLCs support maximum block data size
        /// of 8 bytes.
        /// </summary>
        public uint MaxBlockDataSize
        {
            get { return m_MaxBlockDataSize; }
            // Changing this affects only later ParseHMIMessageToFrames calls. Zero makes them
            // throw.
            set { this.m_MaxBlockDataSize = value; }
        }

        #endregion
    }

    public enum HMIErrorCodes
    {
        AUTOBAUDING_FAILED = 0,
        AUTOBAUDING_NOT_SUPPORTED,
        AUTOBAUDING_SUCCESFUL,
        AUTOBAUDING_TIMEOUT

    };


    /// <summary>
    /// Different types of packages in HMI protocol
    /// </summary>
    public enum HMIFrameTypes
    {
        UNKNOWN = 0,
        ACK = 1,
        NAK,
        NULL_M,
        NULL_NX,
        BLOCK,
        LAST_BLOCK
    }

    /// <summary>
    /// Types of Operators in HMI. Bit 6 and Bit 7 from byte containing operator
    /// and Synchronization Bits (= Bit 2 ,Bit 3)
    /// </summary>
    public enum HMIMessageOperators
    {
        /// <summary>
        /// Bits 0-2 are left free for the 2-bit counter, and the receiver matches only on the high
        /// nibble. BLOCK (0x00) marks continuation frames, with the block index in the next byte.
        /// </summary>
        HMI_OPER_WRITE = 0x80,
        HMI_OPER_WRITE_WITH_RESPONSE = 0xA0,
        HMI_OPER_READ = 0x40,
        HMI_OPER_ANSWER = 0xC0,
        HMI_OPER_BLOCK = 0x00
    };

    /// <summary>
    /// Enumeration of special characters in HMI protocol
    /// </summary>
    public enum HMISpecificCharacters
    {
        DLE = 0x10,
        ACK = 0x06,
        NAK = 0x15,
        ETB = 0x17,
        ETX = 0x03,
        STX = 0x02
    };

    /// <summary>
    /// Enumerator for the result codes returned by HMIMessageService.GetNextFrame()
    /// method when parsing messages received through Comm-object
    /// </summary>
    public enum HMIFrameParserCodes
    {
        /// <summary>
        /// GetNextFrame returns these values cast to int.
        /// </summary>
        FrameError = -1,
        FrameNotComplete = 0,
        FrameComplete
    }

    /// <summary>
    /// List of HMI Platform types
    /// </summary>
    public enum PlatformType
    {
        M = 0,
        NX
    }

    /// <summary>
    /// Enumeration that contains known HMI objects (currently only to
    /// programming environment and keypad modelling).
    /// </summary>
    public enum HMIObject
    {
        KEYPAD_OBJECT = 100,
        FILE_OBJECT = 101,
        DATATABLE_OBJECT = 102,
        DATALOGGER_OBJECT = 103,
        PLC_OBJECT = 104,
        PARAMETER_ACCESS_OBJECT = 105
    }

}
