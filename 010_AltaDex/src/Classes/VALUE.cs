/*
 * Holds a TLV value as raw bytes, either taken as given or encoded from a string with
 * Windows-1256. Get1256 decodes with the same code page, so text round-trips for the characters
 * that code page can represent.
 */
using System;

using System.Text;

using AltaDex.Interfaces;
using AltaDex.Enums;

namespace AltaDex.Classes
{
    public class VALUE : Serializable
    {

        public byte[] Data { get; private set; }
       
        public int DataLen 
        { 
            get
            {
                return Data.Length;
            }
        }

        public VALUE(byte[] Val)
        {
            Data = Val;
        }

        public VALUE(string Val)
        {
            Data = Encoding.GetEncoding(1256).GetBytes(Val);
        }

        public byte[] Serialize()
        {
            return Data;
        }

        public string Get1256()
        {
            return Encoding.GetEncoding(1256).GetString(Data);
        }


    }
}
