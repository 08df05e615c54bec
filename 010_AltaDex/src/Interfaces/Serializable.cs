/*
 * Contract for turning an object into its wire bytes; LEN, VALUE, TLV and TLVManager implement it.
 */
using System;

namespace AltaDex.Interfaces
{
    interface Serializable
    {
        byte[] Serialize();
    }
}
