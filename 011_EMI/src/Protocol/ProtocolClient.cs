/*
 * Sends request frames over a shared transport and decodes the replies into status bytes, 16-bit
 * values and data blocks. Each public Try method locks the instance, checks IsTransportReady,
 * packs its arguments into a byte list, copies that into a ByteBlock and sends it with the
 * instance timeout. The reply code then goes through CheckReturnCode and the reply length is
 * checked before fields are read at fixed offsets; the two query methods also pass the status byte
 * to ValidateStatus. Every command, offset, shift amount and result flag comes from NumericReader,
 * and problems are reported through the optional errorLog callback.
 */
namespace Protocol
{
    public partial class ProtocolClient
    {
         /// <summary>
         /// Sends one frame with a lead byte, the address and both 32-bit range bounds, then reads
         /// back a status byte and two 16-bit values through the ref parameters.
         /// </summary>
         public bool TryQueryRange(byte address, uint startValue, uint endValue, ref byte status, ref ushort firstValue, ref ushort secondValue)
         {
              // Locking on the instance keeps one request and reply exchange at a time per client;
              // the nested lock in CheckReturnCode is allowed because Monitor locks are reentrant
              // on the same thread.
              lock (this)
              {
                   // Without a transport the method leaves before building anything, so none of
                   // the ref parameters are touched.
                   if(!IsTransportReady())
                        return NumericReader.ReadInt32(2848) != 0;

                   var request = new ByteBlock();
                   var response = new ByteBlock();
                   var bytes = new System.Collections.Generic.List<byte>();
                   var command = NumericReader.ReadInt32(2852);

                   bytes.Add((byte)NumericReader.ReadInt32(2856));
                   bytes.Add(address);
                   // Each bound becomes four bytes: three right shifts by amounts from
                   // NumericReader and a plain byte cast, which keeps only the low 8 bits
                   // (0x12345678 gives 0x78).
                   bytes.Add((byte)(startValue >> NumericReader.ReadInt32(2860)));
                   bytes.Add((byte)(startValue >> NumericReader.ReadInt32(2864)));
                   bytes.Add((byte)(startValue >> NumericReader.ReadInt32(2868)));
                   bytes.Add((byte)startValue);
                   bytes.Add((byte)(endValue >> NumericReader.ReadInt32(2872)));
                   bytes.Add((byte)(endValue >> NumericReader.ReadInt32(2876)));
                   bytes.Add((byte)(endValue >> NumericReader.ReadInt32(2880)));
                   bytes.Add((byte)endValue);

                   // The list is copied into an array because request.Data takes a byte array; the
                   // loop's start and step come from NumericReader.
                   var buffer = new byte[bytes.Count];

                   for(var index = NumericReader.ReadInt32(2884); index < bytes.Count; index += NumericReader.ReadInt32(2888))
                        buffer[index] = bytes[index];

                   request.Data = buffer;

                   var result = transport.SendCommand(command, request, response, timeout);

                   if(!CheckReturnCode(result))
                        return NumericReader.ReadInt32(2892) != 0;
                   // The length check comes before any indexed read, so a short reply exits here
                   // instead of throwing IndexOutOfRangeException.
                   if(response.Data.Length < NumericReader.ReadInt32(2896))
                        return NumericReader.ReadInt32(2900) != 0;

                   // status is written before the marker and status checks, so the caller sees it
                   // even when a later check makes the method leave early.
                   status = response.Data[NumericReader.ReadInt32(2904)];

                   // A reply byte must equal an expected marker value; otherwise the method exits
                   // before firstValue and secondValue are assigned.
                   if(response.Data[NumericReader.ReadInt32(2908)] != NumericReader.ReadInt32(2912))
                        return NumericReader.ReadInt32(2916) != 0;

                   // Each value is one byte shifted left and added to the next byte; the ushort
                   // cast drops any bits above 16.
                   firstValue = (ushort)((response.Data[NumericReader.ReadInt32(2920)] << NumericReader.ReadInt32(2924)) + response.Data[NumericReader.ReadInt32(2928)]);
                   secondValue = (ushort)((response.Data[NumericReader.ReadInt32(2932)] << NumericReader.ReadInt32(2936)) + response.Data[NumericReader.ReadInt32(2940)]);

                   // Both values are already set by this point, so a rejected status still leaves
                   // them filled in for the caller.
                   if(!ValidateStatus(status))
                        return NumericReader.ReadInt32(2944) != 0;

                   return NumericReader.ReadInt32(2948) != 0;
              }
         }


         /// <summary>
         /// Same exchange as TryQueryRange but with only a lead byte and the address in the
         /// request, and only the status byte returned.
         /// </summary>
         public bool TryQuerySingle(byte address, ref byte status)
         {
              lock (this)
              {
                   if(!IsTransportReady())
                        return NumericReader.ReadInt32(2952) != 0;

                   var request = new ByteBlock();
                   var response = new ByteBlock();
                   var bytes = new System.Collections.Generic.List<byte>();
                   var command = NumericReader.ReadInt32(2956);

                   bytes.Add((byte)NumericReader.ReadInt32(2960));
                   bytes.Add(address);

                   var buffer = new byte[bytes.Count];

                   for(var index = NumericReader.ReadInt32(2964); index < bytes.Count; index += NumericReader.ReadInt32(2968))
                        buffer[index] = bytes[index];

                   request.Data = buffer;

                   var result = transport.SendCommand(command, request, response, timeout);

                   if(!CheckReturnCode(result))
                        return NumericReader.ReadInt32(2972) != 0;
                   if(response.Data.Length < NumericReader.ReadInt32(2976))
                        return NumericReader.ReadInt32(2980) != 0;

                   // As in TryQueryRange, status is assigned before the marker and ValidateStatus
                   // checks run.
                   status = response.Data[NumericReader.ReadInt32(2984)];

                   if(response.Data[NumericReader.ReadInt32(2988)] != NumericReader.ReadInt32(2992))
                        return NumericReader.ReadInt32(2996) != 0;
                   if(!ValidateStatus(status))
                        return NumericReader.ReadInt32(3000) != 0;

                   return NumericReader.ReadInt32(3004) != 0;
              }
         }

         /// <summary>
         /// Reports a missing transport through errorLog when a handler is attached; with no
         /// handler the check fails without any message.
         /// </summary>
         protected bool IsTransportReady()
         {
              if(transport == null)
              {
                   if(errorLog != null) errorLog(this, StringReader.ReadString(48), (ErrorCode)NumericReader.ReadInt32(3008));

                   return NumericReader.ReadInt32(3012) != 0;
              }

              return NumericReader.ReadInt32(3016) != 0;
         }

         /// <summary>
         /// The status byte is read as signed, so 0xFF counts as -1; any nonzero value is logged
         /// and takes the other return path.
         /// </summary>
         protected bool ValidateStatus(byte status)
         {
              if((sbyte)status != 0)
              {
                   // The frame depth comes from NumericReader, and that frame's method name goes
                   // into the log message so it shows which query produced the status.
                   var frame = new System.Diagnostics.StackFrame(NumericReader.ReadInt32(3020));
                   var methodName = frame.GetMethod().Name;
                   var signedStatus = (sbyte)status;

                   if(errorLog != null) errorLog(this, string.Concat(StringReader.ReadString(163), methodName, StringReader.ReadString(240), signedStatus.ToString()), (ErrorCode)NumericReader.ReadInt32(3024));

                   return NumericReader.ReadInt32(3028) != 0;
              }

              return NumericReader.ReadInt32(3032) != 0;
         }

         /// <summary>
         /// Turns a transport result code into a log entry; one code passes straight through, and
         /// every other code logs one message before the shared exit.
         /// </summary>
         protected bool CheckReturnCode(int returnCode)
         {
              lock (this)
              {
                   if(returnCode != NumericReader.ReadInt32(3036))
                   {
                        // Subtracting an offset maps the result code equal to the offset to case 0
                        // and the next higher code to case 1.
                        switch(returnCode - NumericReader.ReadInt32(3040))
                        {
                             case 1:

                                  if(errorLog != null) errorLog(this, StringReader.ReadString(257), (ErrorCode)NumericReader.ReadInt32(3052));

                                  break;

                             case 0:

                                  if(errorLog != null) errorLog(this, StringReader.ReadString(363), (ErrorCode)NumericReader.ReadInt32(3060));

                                  break;

                             default:
                                  // Codes outside those two cases are compared with two more
                                  // specific values; anything else is logged with the raw code
                                  // formatted into a generic message.
                                  if(returnCode == NumericReader.ReadInt32(3044))
                                  {
                                       if(errorLog != null) errorLog(this, StringReader.ReadString(406), (ErrorCode)NumericReader.ReadInt32(3064));
                                  }
                                  else if(returnCode == NumericReader.ReadInt32(3048))
                                  {
                                       if(errorLog != null) errorLog(this, StringReader.ReadString(318), (ErrorCode)NumericReader.ReadInt32(3056));
                                  }
                                  else
                                  {
                                       if(errorLog != null) errorLog(this, string.Format(StringReader.ReadString(439), returnCode), (ErrorCode)NumericReader.ReadInt32(3068));
                                  }

                                  break;
                        }

                        return NumericReader.ReadInt32(3072) != 0;
                   }

                   return NumericReader.ReadInt32(3076) != 0;
              }
         }


         /// <summary>
         /// Reads a data block addressed by a header byte, a 16-bit index and a 16-bit length,
         /// returning the reply's count byte and the payload after the leading bytes.
         /// </summary>
         public bool TryReadBlockWithHeader(byte header, ushort index, ushort length, ref byte count, ref byte[] data)
         {
              lock (this)
              {
                   if(!IsTransportReady())
                        return NumericReader.ReadInt32(3080) != 0;

                   var request = new ByteBlock();
                   var response = new ByteBlock();
                   var bytes = new System.Collections.Generic.List<byte>();
                   var command = NumericReader.ReadInt32(3084);

                   bytes.Add(header);
                   // index and length are each sent as a shifted byte followed by their low byte.
                   bytes.Add((byte)(index >> NumericReader.ReadInt32(3088)));
                   bytes.Add((byte)index);
                   bytes.Add((byte)(length >> NumericReader.ReadInt32(3092)));
                   bytes.Add((byte)length);

                   var buffer = new byte[bytes.Count];

                   for(var position = NumericReader.ReadInt32(3096); position < bytes.Count; position += NumericReader.ReadInt32(3100))
                        buffer[position] = bytes[position];

                   request.Data = buffer;

                   // Uses SendReadCommand, not SendCommand, because this request expects a data
                   // payload back.
                   var result = transport.SendReadCommand(command, request, response, timeout);

                   if(!CheckReturnCode(result))
                        return NumericReader.ReadInt32(3104) != 0;
                   if(response.Data.Length < NumericReader.ReadInt32(3108))
                        return NumericReader.ReadInt32(3112) != 0;

                   // count is assigned before the value check below, so the caller gets it even
                   // when the method leaves without setting data.
                   count = response.Data[NumericReader.ReadInt32(3116)];

                   // When count equals the value from NumericReader, the method exits and data
                   // keeps whatever the caller passed in.
                   if(count == NumericReader.ReadInt32(3120))
                        return NumericReader.ReadInt32(3124) != 0;

                   // The payload is every reply byte after a fixed prefix; the length check above
                   // guarantees the reply is at least that long.
                   data = new byte[response.Data.Length - NumericReader.ReadInt32(3128)];
                   System.Array.Copy(response.Data, NumericReader.ReadInt32(3132), data, NumericReader.ReadInt32(3136), data.Length);

                   return NumericReader.ReadInt32(3140) != 0;
              }
         }


         /// <summary>
         /// Like TryReadBlockWithHeader, but the request carries a lead byte, only the low byte of
         /// index and a trailing byte, with no header or length argument.
         /// </summary>
         public bool TryReadBlock(ushort index, ref byte count, ref byte[] data)
         {
              lock (this)
              {
                   if(!IsTransportReady())
                        return NumericReader.ReadInt32(3144) != 0;

                   var request = new ByteBlock();
                   var response = new ByteBlock();
                   var bytes = new System.Collections.Generic.List<byte>();
                   var command = NumericReader.ReadInt32(3148);

                   bytes.Add((byte)NumericReader.ReadInt32(3152));
                   // The byte cast truncates index, so 0x0123 is sent as 0x23 and indexes above
                   // 255 wrap.
                   bytes.Add((byte)index);
                   bytes.Add((byte)NumericReader.ReadInt32(3156));

                   var buffer = new byte[bytes.Count];

                   for(var position = NumericReader.ReadInt32(3160); position < bytes.Count; position += NumericReader.ReadInt32(3164))
                        buffer[position] = bytes[position];

                   request.Data = buffer;

                   var result = transport.SendReadCommand(command, request, response, timeout);

                   if(!CheckReturnCode(result))
                        return NumericReader.ReadInt32(3168) != 0;
                   if(response.Data.Length < NumericReader.ReadInt32(3172))
                        return NumericReader.ReadInt32(3176) != 0;

                   count = response.Data[NumericReader.ReadInt32(3180)];

                   if(count == NumericReader.ReadInt32(3184))
                        return NumericReader.ReadInt32(3188) != 0;

                   // data is a new array on each successful read, so the caller owns the copy and
                   // later reads leave it unchanged.
                   data = new byte[response.Data.Length - NumericReader.ReadInt32(3192)];
                   System.Array.Copy(response.Data, NumericReader.ReadInt32(3196), data, NumericReader.ReadInt32(3200), data.Length);

                   return NumericReader.ReadInt32(3204) != 0;
              }
         }

    }
}
