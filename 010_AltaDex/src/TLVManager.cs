/*
 * Builds and reads framed TLV packets. Callers chain ADD overloads to append items, then Serialize
 * writes the send header, each item's bytes and the send footer. Parse reverses this: it checks
 * the receive markers and cuts out each item as tag, length field and value. The constructor sets
 * up the static tables in TLVUtility and TagUtility that Serialize, Parse and the ADD checks read,
 * and each new manager rebuilds them. The length-field size for each tag comes from TagUtility, so
 * only AdditionalData carries a two-byte length, which is added through ADDAdditionalData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AltaDex.Interfaces;
using AltaDex.Classes;
using AltaDex.Utility;

namespace AltaDex
{
    public class TLVManager : Serializable
    {
        /// <summary>
        /// Rebuilt on each read as the encoded text of every item's tag in list order, for example
        /// "CF01" for InvoiceNumber.
        /// </summary>
        public List<string> Tags
        {
            get
            {
                List<string> l = new List<string>();
                foreach (TLV item in Data)
                {
                    l.Add(TagUtility.Encode(item.T));
                }
                return l;
            }
        }

        public List<TLV> Data { get; private set; }


        public TLVManager()
        {
            // These calls must run before any ADD check, Serialize or Parse, because those read
            // the static arrays and the tag-length table set up here.
            TLVUtility.Initialize();
            TagUtility.Initialize();

            Data = new List<TLV>();
        }

        public TLVManager ADD(TLV tlv)
        {
            Data.Add(tlv);
            return this;
        }

        /// <summary>
        /// Stores the three parts as given: the length is not compared with the value, and the
        /// AdditionalData tag is not refused.
        /// </summary>
        public TLVManager ADD(TAG T, LEN L, VALUE V)
        {
            TLV t = new TLV(T, L, V);
            Data.Add(t);
            return this;
        }

        public TLVManager ADD(byte[] T, byte L, string V)
        {
            TAG Tag = new TAG(T);
            LEN Len = new LEN(L);
            VALUE Val = new VALUE(V);

            TLV t = new TLV(Tag, Len, Val);

            Data.Add(t);
            return this;
        }

        public TLVManager ADD(TAG T, VALUE V)
        {
            // A one-byte length field can hold at most 255, so longer values are refused here.
            if (V.Data.Length > 255)
            {
                throw new Exception("this method not suport Value len > 255");
            }

            // AdditionalData is refused because TagUtility gives it a two-byte length field, which
            // the one-byte LEN built below would not match; the test uses TAG's == operator.
            if (T == new TAG(TagUtility.AdditionalData))
            {
                throw new Exception("this method not suport Additional Data. use ADDAdditionalData Method.");
            }

            TLV t = new TLV(T, new LEN((byte)V.Data.Length), V);

            Data.Add(t);
            return this;
        }

        public TLVManager ADD(byte[] T, string V)
        {
            if (V.Length > 255)
            {
                throw new Exception("this method not suport Value len > 255");
            }

            TAG Tag = new TAG(T);

            if (Tag == new TAG(TagUtility.AdditionalData))
            {
                throw new Exception("this method not suport Additional Data. use ADDAdditionalData Method.");
            }

            LEN Len = new LEN((byte)V.Length);
            VALUE Val = new VALUE(V);

            TLV t = new TLV(Tag, Len, Val);

            Data.Add(t);
            return this;
        }

        public TLVManager ADD(byte[] T, byte[] V)
        {
            if (V.Length > 255)
            {
                throw new Exception("this method not suport Value len > 255");
            }

            TAG Tag = new TAG(T);

            if (Tag == new TAG(TagUtility.AdditionalData))
            {
                throw new Exception("this method not suport Additional Data. use ADDAdditionalData Method.");
            }

            VALUE Val = new VALUE(V);

            TLV t = new TLV(Tag, new LEN((byte)V.Length), Val);

            Data.Add(t);
            return this;
        }

        public TLVManager ADD(byte[] T, byte V)
        {
            TAG Tag = new TAG(T);

            if (Tag == new TAG(TagUtility.AdditionalData))
            {
                throw new Exception("this method not suport Additional Data. use ADDAdditionalData Method.");
            }

            // The value is a single byte, so the length field is 1.
            VALUE Val = new VALUE(new byte[] { V });

            TLV t = new TLV(Tag, new LEN((byte)1), Val);

            Data.Add(t);
            return this;
        }

        /// <summary>
        ///   Add Additional Data To Data List ( Windows-1256 )  0-65535 len chars
        /// </summary>
        public TLVManager ADDAdditionalData(string V)
        {
            if (V.Length > 65535)
            {
                throw new Exception("this method not suport Value len > 65535");
            }

            TAG AdditionalDataTag = new TAG(TagUtility.AdditionalData);
            // Casting to short turns 32768–65535 into negative numbers, but LEN(short) masks each
            // byte, so the wire bytes still match the count.
            LEN AdditionalDataLen = new LEN((short)V.Length);
            VALUE AdditionalDataValue = new VALUE(V);
            TLV AdditionalDataTLV = new TLV(AdditionalDataTag, AdditionalDataLen, AdditionalDataValue);

            Data.Add(AdditionalDataTLV);
            return this;
        }



        public byte[] Serialize()
        {
            List<byte> b = new List<byte>();

            // The output is the send header, then each item's tag, length and value in list order,
            // then the send footer; with no items it is only the two markers.
            b.AddRange(TLVUtility.DataHeader_Send);

            foreach (TLV item in Data)
            {
                b.AddRange(item.Serialize());
            }

            b.AddRange(TLVUtility.DataFooter_Send);

            return b.ToArray();
        }

        public TLVManager Parse(byte[] RawData)
        {
            // The packet must hold at least the receive header and footer, which also keeps the
            // two checks below from overlapping; a packet of exactly that size has no items and
            // leaves Data unchanged.
            if (RawData == null || RawData.Length < TLVUtility.DataHeader_Receive.Length + TLVUtility.DataFooter_Receive.Length)
            {
                throw new Exception("Bad length. This RawData is not true Selvotia PC-POS pakage");
            }

            if (Encoding.ASCII.GetString(RawData, 0, TLVUtility.DataHeader_Receive.Length) != Encoding.ASCII.GetString(TLVUtility.DataHeader_Receive))
            {
                throw new Exception("Bad header. This RawData is not true Selvotia PC-POS pakage");
            }

            if (Encoding.ASCII.GetString(RawData, RawData.Length - TLVUtility.DataFooter_Receive.Length, TLVUtility.DataFooter_Receive.Length) != Encoding.ASCII.GetString(TLVUtility.DataFooter_Receive))
            {
                throw new Exception("Bad footer. This RawData is not true Selvotia PC-POS pakage");
            }

            int index = TLVUtility.DataHeader_Receive.Length;
            int end = RawData.Length - TLVUtility.DataFooter_Receive.Length;

            while (index < end)
            {
                // The tag is read at the fixed TAG.DefaultSize width, and the size is checked
                // first so Array.Copy cannot run into the footer or past the array.
                byte[] TagTMP = new byte[TAG.DefaultSize];
                if (TagTMP.Length > end - index)
                {
                    throw new Exception("Bad tag. This RawData is not true Selvotia PC-POS pakage");
                }
                Array.Copy(RawData, index, TagTMP, 0, TagTMP.Length);
                TAG Tag = new TAG(TagTMP);

                index += Tag.DataLen;

                int LenSize;
                try
                {
                    // How many bytes the length field takes depends on the tag: 2 for
                    // AdditionalData and 1 for every other tag in the table.
                    LenSize = TagUtility.GetTagLenSize(Tag);
                }
                catch (KeyNotFoundException)
                {
                    throw new Exception("Unknown tag. This RawData is not true Selvotia PC-POS pakage");
                }

                // Checks that the cursor is still before end and that the whole length field fits
                // in the bytes that remain.
                if (index > end || LenSize > end - index)
                {
                    throw new Exception("Bad length. This RawData is not true Selvotia PC-POS pakage");
                }

                byte[] LenTMP = new byte[LenSize];
                Array.Copy(RawData, index, LenTMP, 0, LenTMP.Length);
                LEN Len = new LEN(LenTMP);

                // GetDataValue reads the length bytes with the first byte as the low one, for
                // example 0x01 0x02 gives 513.
                index += Len.DataLen;

                // A one-byte length of 0x03 gives ValueSize 3, so the next three bytes become the
                // value.
                int ValueSize = Len.GetDataValue();
                // Length fields are one or two unsigned bytes, so ValueSize runs from 0 to 65535,
                // and only an overrun into the footer needs checking.
                if (ValueSize > end - index)
                {
                    throw new Exception("Bad value length. This RawData is not true Selvotia PC-POS pakage");
                }

                byte[] ValueTMP = new byte[ValueSize];
                Array.Copy(RawData, index, ValueTMP, 0, ValueTMP.Length);
                VALUE Value = new VALUE(ValueTMP);

                index += Value.DataLen;

                // Parsed items are appended after any already present; Data is not cleared, so
                // parsing twice keeps both sets.
                Data.Add(new TLV(Tag, Len, Value));
            }

            return this;
        }

        public List<TLV> GetTLVs(TAG tag)
        {
            // Returns a new list, which is empty when no item's tag matches under TAG's ==
            // operator.
            return Data.Where(w => w.T == tag).ToList();
        }

        public List<TLV> GetTLVs(byte[] tag)
        {
            return Data.Where(w => w.T == new TAG(tag)).ToList();
        }
    }
}
