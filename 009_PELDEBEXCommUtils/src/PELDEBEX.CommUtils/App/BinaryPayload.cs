/*
 * Holds a message's payload bytes, which can be set either as an array or from a list.
 */
using System.Collections.Generic;
using System.Linq;

namespace App
{
    public class BinaryPayload : MessageBase
    {
        byte[] mByteArray;
        public byte[] Payload
        {
            get { return mByteArray; }
            set { mByteArray = value; }
        }
        /// <summary>
        /// This setter is write-only and copies the list into a new array.
        /// </summary>
        public List<byte> PayloadList { set { mByteArray = value.ToArray(); } }

    }
}
