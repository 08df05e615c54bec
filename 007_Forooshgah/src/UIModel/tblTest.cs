/*
 * Plain record of six auto-properties with no logic; Date1 is a non-nullable DateTime and the five
 * ints default to 0.
 */
using System;

namespace Forooshgah.UIModel
{
    public class tblTest
    {
        public DateTime Date1 { get; set; }
        public System.Int32 Time1 { get; set; }
        public System.Int32 EmpNo { get; set; }
        public System.Int32 Status1 { get; set; }
        public System.Int32 DeviceNo { get; set; }
        public System.Int32 WorkCode { get; set; }
    }
}
