/*
 * Groups a tag, a length field and a value. Its byte form is those three parts joined in that
 * order, and DataLen is their summed size. The length field is stored as given and is never
 * compared with the value's size.
 */
using System;
using System.Collections.Generic;
using AltaDex.Interfaces;

namespace AltaDex.Classes
{
    public class TLV : Serializable
    {
        
        public TAG T { get; private set; }
        public LEN L { get; private set; }
        public VALUE V { get; private set; }

        public int DataLen
        {
            get
            {
                return T.Data.Length + L.Data.Length + V.Data.Length;
            }
        }


        public TLV(TAG T, LEN L, VALUE V)
        {
            this.T = T;
            this.L = L;
            this.V = V;
        }

        public byte[] Serialize()
        {
            List<byte> b = new List<byte>();

            b.AddRange(T.Serialize());
            b.AddRange(L.Serialize());
            b.AddRange(V.Serialize());

            return b.ToArray();
        }

        public string GetASCII()
        {
            // Decodes the value bytes as Windows-1256 text through VALUE.Get1256.
            return V.Get1256();
        }

    }
}
