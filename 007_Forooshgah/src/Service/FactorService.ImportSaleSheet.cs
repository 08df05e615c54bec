/*
 * Checks one cell of an imported sale sheet per call and turns its text into the caller's working
 * values. ParseFactorForooshSheet picks a branch by column number 1 to 13, writes the parsed value
 * through the matching ref parameter and returns the error lines it gathered; an empty string
 * means the cell was accepted. The ref variables belong to the caller and survive from cell to
 * cell, so the discount type from column 8 decides how columns 9 and 10 are read. An empty
 * optional cell keeps the value that was already there. Customer and item codes are looked up in
 * ForooshgahContext collections.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using Mercury.Framework;
using Telerik.Windows.Controls;
using System.Windows.Forms;
using System.Globalization;
using Forooshgah.Helper;
using Forooshgah.View.Dialog;
using Forooshgah.ViewModel;
using Forooshgah.ViewModel.KharidForoosh;
using NHibernate.Cache;
using Spire.Pdf;
using Commons.Reactive;
using System.IO.Compression;

namespace Forooshgah.Service
{
    public partial class FactorService
    {
        /// <summary>
        /// Numbers footer items in pairs: the hundreds give the group and the last digits tell
        /// label from text, 01 and 02 in most groups (TedadAghlamLabel 101, TedadAghlamText 102).
        /// The pattern is not strict: JamBeHarfText has no label, 1003 and 1004 add a second pair
        /// to the 1000 group, and AddressText, TelephoneText and both footer texts end in 01.
        /// </summary>
        public enum FactorForooshFooterItem
        {
            TedadAghlamLabel = 101,
            TedadAghlamText = 102,
            JamGhablAzKasrVaEzafehLabel = 201,
            JamGhablAzKasrVaEzafehText = 202,
            MaliatVaAvarezLabel = 301,
            MaliatVaAvarezText = 302,
            JamTakhfifLabel = 401,
            JamTakhfifText = 402,
            KhordehPoolLabel = 501,
            KhordehPoolText = 502,
            SarjamLabel = 601,
            SarjamText = 602,
            MablaghTasviehLabel = 701,
            MablaghTasviehText = 702,
            JamBeHarfText = 802,
            MandehLabel = 901,
            MandehText = 902,
            MandehHesabTarafHesabLabel = 1001,
            MandehHesabTarafHesabText = 1002,
            PreMandehHesabTarafHesabLabel = 1003,
            PreMandehHesabTarafHesabText = 1004,
            TozihatLabel = 1101,
            TozihatText = 1102,
            AddressText = 1201,
            TelephoneText = 1301,
            FooterText1 = 1401,
            FooterText2 = 1501,
            TelephoneTarafHesabLabel = 1601,
            TelephoneTarafHesabText = 1602,
            AddressTarafHesabLabel = 1701,
            AddressTarafHesabText = 1702
        }

        /// <summary>
        /// Each branch appends one line per problem. A column number outside 1 to 13 matches no
        /// case and returns an empty message.
        /// </summary>
        private static string ParseFactorForooshSheet(
            RadifFactorForoosh radifFactor, int rowNum, int colNum, string colValue, 
            ref int shomarehFactorAsli, ref DateTime? tarikhFactorAsli, ref TarafHesab moshtari, 
            ref string tozihatFactor, ref Kala kala, ref int meghdar, ref int gheymatKharid, 
            ref NoeTakhfif? noeTakhfif, ref int takhfifDarsadi, ref int takhfifMablaghi, 
            ref int gheymatForoosh, ref string tozihatRadifFactor, ref int anbarId)
        {
            string message = "";
            switch (colNum)
            {
                case 1:
                    if (!String.IsNullOrEmpty(colValue))
                    {
                        // A value that does not parse, or parses to 0, is rejected.
                        if (!int.TryParse(colValue, out shomarehFactorAsli) || shomarehFactorAsli == 0)
                            message += "شماره اصلی فاکتور اشتباه است" + Environment.NewLine;
                    }
                    else
                        message += "شماره اصلی فاکتور اجباری است" + Environment.NewLine;
                    break;
                case 2:
                    if (!String.IsNullOrEmpty(colValue))
                    {
                        try
                        {
                            // Reads fixed positions, so the text must be laid out as yyyy?MM?dd
                            // with one-character separators: "1402/05/09" gives year 1402, month
                            // 5, day 9, read as a PersianCalendar date. A shorter string,
                            // non-digits or a day the calendar rejects throws, and the catch turns
                            // that into one error line.
                            var year = int.Parse(colValue.Substring(0, 4));
                            var month = int.Parse(colValue.Substring(5, 2));
                            var day = int.Parse(colValue.Substring(8, 2));

                            tarikhFactorAsli = new DateTime(year, month, day, new PersianCalendar());
                        }
                        catch (Exception e)
                        {
                            message += "فرمت تاریخ اصلی فاکتور اشتباه است" + Environment.NewLine;
                        }
                    }
                    else
                        message += "تاریخ اصلی فاکتور اجباری است" + Environment.NewLine;
                    break;
                case 3:
                    if (String.IsNullOrEmpty(colValue) || colValue == "0")
                        moshtari = ForooshgahContext.TarafHesabBirooni.SingleOrDefault(t => t.ID == 1);
                    else
                    {
                        int code = 0;
                        // If the text is not a number, TryParse leaves code at 0, so the lookup
                        // below searches for Code 0.
                        int.TryParse(colValue, out code);
                        // Unlike the item lookup in column 5, this SingleOrDefault has no catch,
                        // so two records sharing a Code raise an exception to the caller instead
                        // of producing an error line.
                        moshtari = ForooshgahContext.TarafHesabBirooni.SingleOrDefault(t => t.Code == code);
                        if (moshtari == null)
                            message += "کد مشتری اشتباه است" + Environment.NewLine;
                    }
                    break;
                case 4:
                    if (!String.IsNullOrEmpty(colValue))
                    {
                        // Only a non-empty cell overwrites the value; column 12 works the same
                        // way.
                        tozihatFactor = colValue;
                    }
                    break;
                case 5:
                    var kalaId = -1L;
                    if (!String.IsNullOrEmpty(colValue))
                    {
                        if (!long.TryParse(colValue, out kalaId))
                            message += "کد کالا اشتباه است" + Environment.NewLine;
                        else
                        {
                            try
                            {
                                // SingleOrDefault throws InvalidOperationException when more than
                                // one item shares the code. The catch reports that as its own
                                // error line.
                                kala = ForooshgahContext.Kala.SingleOrDefault(k => k.Code == kalaId);
                                if (kala == null)
                                    message += "کد کالا اشتباه است" + Environment.NewLine;
                            }
                            catch (InvalidOperationException e)
                            {
                                message += "بیشتر از یک کالا با این کد وجود دارد" + Environment.NewLine;
                            }
                        }
                    }
                    else
                        message += "کد کالا اجباری است" + Environment.NewLine;
                    break;
                case 6:
                    if (!String.IsNullOrEmpty(colValue))
                    {
                        // Whole numbers only: "1.5" fails int.TryParse, and a failed TryParse also
                        // sets meghdar to 0.
                        if (!int.TryParse(colValue, out meghdar))
                            message += "مقدار کالا اشتباه است" + Environment.NewLine;
                    }
                    else
                        message += "مقدار کالا اجباری است" + Environment.NewLine;
                    break;
                case 7:
                    if (!String.IsNullOrEmpty(colValue))
                    {
                        // Optional: an empty cell keeps the earlier value, while bad text sets it
                        // to 0 and adds an error. Columns 11 and 13 behave the same way.
                        if (!int.TryParse(colValue, out gheymatKharid))
                            message += "قیمت خرید اشتباه است" + Environment.NewLine;
                    }
                    break;
                case 8:
                    int noeTakhfifId = -1;
                    // Required. Enum.TryParse receives an integer formatted as text, which it
                    // accepts for any integer, so only empty or non-numeric text fails here.
                    if (String.IsNullOrEmpty(colValue) || !int.TryParse(colValue, out noeTakhfifId) || !Enum.TryParse(noeTakhfifId.ToString(), out NoeTakhfif noeTakhfifType))
                        message += "کد تخفیف اشتباه است" + Environment.NewLine;
                    else if (noeTakhfifId > 0)
                        noeTakhfif = noeTakhfifType;
                    break;
                case 9:
                    // This branch reads noeTakhfif, so column 8 must be parsed first for the same
                    // row; otherwise the type left from an earlier call applies.
                    if (noeTakhfif == NoeTakhfif.درصدی)
                    {

                        if (!String.IsNullOrEmpty(colValue))
                        {
                            if (!int.TryParse(colValue, out takhfifDarsadi))
                                message += "تخفیف درصدی اشتباه است" + Environment.NewLine;
                        }
                        else
                            takhfifDarsadi = 0;
                    }
                    else
                    {
                        // Any other type forces the percentage to 0, so a value left in
                        // takhfifDarsadi by an earlier call does not carry over.
                        takhfifDarsadi = 0;
                    }
                    break;
                case 10:
                    if (noeTakhfif == NoeTakhfif.مبلغی)
                    {

                        if (!String.IsNullOrEmpty(colValue))
                        {
                            if (!int.TryParse(colValue, out takhfifMablaghi))
                                message += "تخفیف مبلغی اشتباه است" + Environment.NewLine;
                        }
                        else
                            takhfifMablaghi = 0;

                    }
                    else
                    {
                        // Mirrors column 9 for NoeTakhfif.مبلغی: an amount is read only for that
                        // type and is reset to 0 otherwise.
                        takhfifMablaghi = 0;
                    }
                    break;
                case 11:
                    if (!String.IsNullOrEmpty(colValue))
                    {
                        if (!int.TryParse(colValue, out gheymatForoosh))
                            message += "قیمت فروش اشتباه است" + Environment.NewLine;
                    }
                    break;
                case 12:
                    if (!String.IsNullOrEmpty(colValue))
                    {
                        tozihatRadifFactor = colValue;
                    }
                    break;
                case 13:
                    if (!String.IsNullOrEmpty(colValue))
                    {
                        if (!int.TryParse(colValue, out anbarId))
                            message += "کد انبار اشتباه است" + Environment.NewLine;
                    }
                    break;
            }

            return message;
        }
    }
}
