/*
 * Requests a text page for an area and page over the transport, with the whole call bracketed by
 * LockEnter.Enter and LockRelease.Exit on this client. The request bytes are a leading byte from
 * NumericReader, then the area and the page. The response's status byte must pass ValidateStatus
 * before its text is decoded. A callback delegate and a three-level severity enum are also
 * declared.
 */
using System.Collections.Generic;

namespace Protocol
{
    public partial class ProtocolClient
    {
        public bool TryReadPage(byte area, byte page, out byte status, out string text)
        {
            LockEnter.Enter(this);
            try
            {
                // Both out values are set before any early return, as C# requires.
                status = (byte)NumericReader.ReadInt32(3808);
                text = string.Empty;
                if (!IsTransportReady())
                    return NumericReader.ReadInt32(3812) != 0;
                ByteBlock request = new ByteBlock();
                ByteBlock response = new ByteBlock();
                List<byte> list = ByteListFactory.Create();
                ByteWriter.Append(list, (byte)NumericReader.ReadInt32(3816));
                ByteWriter.Append(list, area);
                ByteWriter.Append(list, page);
                request.Data = SharedHolder10.ToArray(list);
                int result = transport.Exchange(NumericReader.ReadInt32(3820), request, response, timeout);
                if (!CheckReturnCode(result))
                    return NumericReader.ReadInt32(3824) != 0;
                status = response.Data[NumericReader.ReadInt32(3828)];
                if (!ValidateStatus(status))
                    return NumericReader.ReadInt32(3832) != 0;
                int end = NumericReader.ReadInt32(3836);
                int index = NumericReader.ReadInt32(3840);
                // Stops at the first zero byte or the array end. If the first scanned byte is
                // zero, end keeps its starting value.
                while (index < response.Data.Length && response.Data[index] != 0)
                {
                    end = index;
                    index += NumericReader.ReadInt32(3844);
                }
                // The decoded length is end minus a fixed offset.
                text = ByteDecoder.GetString(InstanceHolder7.Get(), response.Data, NumericReader.ReadInt32(3848), end - NumericReader.ReadInt32(3852));
                return NumericReader.ReadInt32(3856) != 0;
            }
            finally
            {
                // Runs on every return path, including after exceptions.
                LockRelease.Exit(this);
            }
        }

        /// <summary>
        /// Callback shape for log messages, tagged with an ErrorCode severity.
        /// </summary>
        public delegate void ErrorLog(object sender, string message, ProtocolClient.ErrorCode type);

        public enum ErrorCode
        {
            Info,
            Warning,
            Error
        }
    }
}
