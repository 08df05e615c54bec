/*
 * Holds a TLV length field as raw bytes. It is built from an array, a single byte, or a 16-bit
 * count split low byte first. Serialize returns the bytes unchanged, and GetDataValue turns them
 * back into a number.
 */
using System;
using AltaDex.Interfaces;

namespace AltaDex.Classes
{
    public class LEN : Serializable
    {
        public byte[] Data { get; private set; }

        public int DataLen
        {
            get
            {
                return Data.Length;
            }
        }

        public LEN(byte[] L)
        {
            Data = L;
        }

        public LEN(byte L)
        {
            Data = new byte[] { L };
        }

        public LEN(short L)
        {
            Data = new byte[2];

            // Counts from 32768 to 65535 arrive here as negative shorts, but masking keeps the
            // right bytes: 40000 casts to -25536, which gives 0x40 and then 0x9C.
            Data[0] = (byte)(L & 0xFF);
            Data[1] = (byte)((L >> 8) & 0xFF);
        }

        public byte[] Serialize()
        {
            return Data;
        }

        /// <summary>
        /// Reads the first byte as the low one, as LEN(short) writes it.
        /// </summary>
        public int GetDataValue()
        {
            int r = 0;
            for (int i = 0; i < DataLen; i++)
            {
                r = (r * 256) + Data[DataLen - 1 - i];
            }
            return r;
        }
    }
}
