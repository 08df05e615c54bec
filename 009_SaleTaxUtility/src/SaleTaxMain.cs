/*
 * Builds an invoice tax number by joining the memory ID, the hex day count of the Persian date,
 * the serial in hex and two Verhoeff check values.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace SaleTaxUtility
{
    [ComVisible(true)]
    public class SaleTaxMain
    {
        [ComVisible(true)]
        public string GetInvoiceTaxNo(string taxMemoryId,string persianDate, long invoiceSerial)
        {

            var hex = SaleTaxDateUtility.HexUnixDate(persianDate);
            var unix = SaleTaxDateUtility.UnixDate(persianDate);

            // Digits are kept as they are; any other character becomes the decimal value of its
            // first UTF-8 byte, so A becomes 65.
            var taxMemory = string.Join("", taxMemoryId.Select(x => {
                  if (("0123456789").Contains(x))
                    return x.ToString();
                return Encoding.UTF8.GetBytes(new char[] { x })[0].ToString();
             }));
           

            var bytes = Encoding.UTF8.GetBytes(hex);

            // D6 pads the day count to six digits, so 19437 becomes 019437.
            var firstCode = Verhoeff.generateVerhoeff(taxMemory.ToString() + unix.ToString("D6"));  //checksum first
            var secondCode = Verhoeff.generateVerhoeff(invoiceSerial.ToString());//checksum second


            return taxMemoryId + hex + (invoiceSerial.ToString("X")) + firstCode + secondCode;
        }



    }
}
