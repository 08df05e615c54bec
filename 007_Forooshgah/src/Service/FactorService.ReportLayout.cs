/*
 * Adjusts a Stimulsoft invoice report before it is printed by resizing, moving and hiding named
 * text components on "Page1". Most components are looked up first in the HeaderDataSource1 band
 * and then in ReportTitle when that lookup gives null. A row is hidden by setting its Height (or a
 * column's Width) to zero, and the shift methods move the components below it and shrink the band
 * so no gap is left. Choices come from session settings, App.AppType and printSettings. Both
 * visibility methods finish by compiling and rendering the report, so any other layout changes
 * must be made before they are called.
 */
using Forooshgah.Log.Logger;
using Mercury.Framework;
using Stimulsoft.Report;
using Stimulsoft.Report.BarCodes;
using Stimulsoft.Report.Components;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;


namespace Forooshgah.Service
{
    public partial class FactorService
    {
        /// <summary>
        /// Reads TakhfifVisibility from the FactorForooshSettings in the session and passes it to
        /// the overload below; if there are no settings, the discount rows are hidden.
        /// </summary>
        public void FactorForooshVisibleTakhfif(StiReport report)
        {
            bool takhfifVisible;
            // The session is disposed as soon as the flag is read, so it is not held open while
            // the layout is changed and the report is rendered.
            using (SessionHandler sessionHandler = new SessionHandler())
            {
                takhfifVisible = sessionHandler.Session.GetSettings<UIModel.FactorForooshSettings>()?.TakhfifVisibility ?? false;
            }
            FactorForooshVisibleTakhfif(report, takhfifVisible);
        }
        /// <summary>
        /// Shows or hides header rows. The table-number and outside rows follow App.AppType, the
        /// original-date row follows GeneralSettings, and the delivery-date and penalty rows follow
        /// the visibility argument. The report is compiled and rendered only when all four delivery
        /// and penalty components exist.
        /// </summary>
        public void FactorHeaderVisiblility(StiReport report, Visibility visibility)
        {
            StiText TarikhTahvilLableComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["HeaderDataSource1"].Components["TarikhTahvilLable"];
            StiText TarikhTahvilTextComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["HeaderDataSource1"].Components["TarikhTahvilText"];
            StiText JarimehDirkardLableComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["HeaderDataSource1"].Components["JarimehDirkardLable"];
            StiText JarimehDirkardTextComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["HeaderDataSource1"].Components["JarimehDirkardText"];
            StiText ShomarehMizLabelComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["HeaderDataSource1"].Components["ShomarehMizLabel"];
            // Some layouts put these fields in the ReportTitle band instead of the header data
            // band, so a null from the first lookup falls back to ReportTitle.
            if (ShomarehMizLabelComponent == null)
                ShomarehMizLabelComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["ReportTitle"].Components["ShomarehMizLabel"];
            StiText ShomarehMizTextComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["HeaderDataSource1"].Components["ShomarehMizText"];
            if (ShomarehMizTextComponent == null)
                ShomarehMizTextComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["ReportTitle"].Components["ShomarehMizText"];
            StiText BiroonbarTextComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["HeaderDataSource1"].Components["BiroonbarText"];
            if (BiroonbarTextComponent == null)
                BiroonbarTextComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["ReportTitle"].Components["BiroonbarText"];
            StiText TarikhAsliLabelComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["HeaderDataSource1"].Components["TarikhAsliLabel"];
            if (TarikhAsliLabelComponent == null)
                TarikhAsliLabelComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["ReportTitle"].Components["TarikhAsliLabel"];
            StiText TarikhAsliTextComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["HeaderDataSource1"].Components["TarikhAsliText"];
            if (TarikhAsliTextComponent == null)
                TarikhAsliTextComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["ReportTitle"].Components["TarikhAsliText"];


            if (BiroonbarTextComponent != null)
            {
                using (SessionHandler sessionHandler = new SessionHandler())
                {
                    var settings = sessionHandler.Session.GetSettings<UIModel.GeneralSettings>();
                    // App types "5", "6" and "8" show the outside text at height 0.2, and its
                    // width is set to 3.08 when the original-date row is off. Every other app type
                    // hides it.
                    if (App.AppType == "5" || App.AppType == "6" || App.AppType == "8")
                    {
                        BiroonbarTextComponent.Height = 0.2;
                        if (!settings.TarikhAsliInFactorAvailable)
                            BiroonbarTextComponent.Width = 3.08;
                    }
                    else
                    {
                        // The shift must run before the height is zeroed, because
                        // FactorForooshHeaderShift reads the current height to know how far to
                        // move the components below. When no shift happens, the next line hides
                        // the text in place.
                        if (!settings.TarikhAsliInFactorAvailable)
                            FactorForooshHeaderShift(report, BiroonbarTextComponent);
                        BiroonbarTextComponent.Height = 0;
                    }
                }
            }
            if (ShomarehMizLabelComponent != null && ShomarehMizTextComponent != null)
            {
                if (App.AppType == "5" || App.AppType == "6" || App.AppType == "8")
                {
                    ShomarehMizLabelComponent.Height = 0.2;
                    ShomarehMizTextComponent.Height = 0.2;
                }
                else
                {
                    ShomarehMizLabelComponent.Height = 0;
                    ShomarehMizTextComponent.Height = 0;
                }
            }
            if (TarikhAsliLabelComponent != null && TarikhAsliTextComponent != null)
            {
                using (SessionHandler sessionHandler = new SessionHandler())
                {
                    var settings = sessionHandler.Session.GetSettings<UIModel.GeneralSettings>();
                    if (settings.TarikhAsliInFactorAvailable)
                    {
                        TarikhAsliLabelComponent.Height = 0.2;
                        TarikhAsliTextComponent.Height = 0.2;
                    }
                    else
                    {
                        // The same shift is skipped for app types "5", "6" and "8"; for those
                        // types the original-date row is only collapsed, and nothing below it
                        // moves up.
                        if (App.AppType != "5" && App.AppType != "6" && App.AppType != "8")
                            FactorForooshHeaderShift(report, TarikhAsliLabelComponent);
                        TarikhAsliLabelComponent.Height = 0;
                        TarikhAsliTextComponent.Height = 0;
                    }
                }

            }
            if (TarikhTahvilLableComponent != null && TarikhTahvilTextComponent != null && JarimehDirkardLableComponent != null && JarimehDirkardTextComponent != null)
            {
                // Only Visible shows the four rows at height 0.2. Collapsed and any other value,
                // such as Hidden, both set them to zero.
                if (visibility == Visibility.Visible)
                {
                    TarikhTahvilLableComponent.Height = 0.2;
                    TarikhTahvilTextComponent.Height = 0.2;
                    JarimehDirkardLableComponent.Height = 0.2;
                    JarimehDirkardTextComponent.Height = 0.2;
                }
                else if (visibility == Visibility.Collapsed)
                {
                    TarikhTahvilLableComponent.Height = 0;
                    TarikhTahvilTextComponent.Height = 0;
                    JarimehDirkardLableComponent.Height = 0;
                    JarimehDirkardTextComponent.Height = 0;
                }
                else
                {
                    TarikhTahvilLableComponent.Height = 0;
                    TarikhTahvilTextComponent.Height = 0;
                    JarimehDirkardLableComponent.Height = 0;
                    JarimehDirkardTextComponent.Height = 0;
                }

                // A compile error is only logged. Rendering still runs afterwards, so the caller
                // receives a rendered report either way.
                try
                {
                    report.Compile();
                }
                catch (Exception ex)
                {
                    LogManager.Instance.LogError(new LogData(Common.LogEnumManger.Instance.ExceptionLogIDCreator(Common.LogExceptionID.ID_FactorService), MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                }
                report.Render(false);
            }
        }

        /// <summary>
        /// Removes one component from the ReportTitle layout. It saves the component's height, sets
        /// the height to zero, moves every StiText in ReportTitle that starts at or below the
        /// component's old bottom edge up by that height, and shrinks the band by the same amount.
        /// For example, with the component at Top 0.4 and Height 0.2, a text at 0.6 moves to 0.4, a
        /// text at 0.5 stays, and a band of height 1.2 becomes 1.0. Only ReportTitle's children are
        /// scanned, even when the component sits in another band.
        /// </summary>
        public void FactorForooshHeaderShift(StiReport report, StiComponent component)
        {
            double itemHeight = component.Height;
            component.Height = 0;
            // The band shrinks only if at least one text actually moved, so a component at the
            // bottom of the band leaves the band height unchanged.
            bool tobeHandled = false;
            foreach (var item in ((StiContainer)report.Pages["Page1"]).Components["ReportTitle"].Components)
            {
                if (item is StiText)
                {
                    if (((StiText)item).Top >= component.Top + itemHeight)
                    {
                        ((StiText)item).Top = ((StiText)item).Top - itemHeight;
                        tobeHandled = true;
                    }
                }
            }
            if (tobeHandled)
            {
                StiContainer ReportTitleComponent = (StiContainer)((StiContainer)report.Pages["Page1"]).Components["ReportTitle"];
                ReportTitleComponent.Height = ReportTitleComponent.Height - itemHeight;
            }
        }
        /// <summary>
        /// Opens (visible true) or closes (visible false) a strip of itemHeight in the
        /// FooterDataSource1 band at the component's position. Texts that span the strip and are
        /// taller than it grow or shrink. Texts wholly below the strip move down or up, unless
        /// their name matches one of the items. A second pass then pushes texts that overlap
        /// TozihatText below it. When hiding, the band loses itemHeight at the end, but when
        /// showing it is not grown here.
        /// </summary>
        public void FactorForooshFooterShift(StiReport report, StiComponent component, double itemHeight, FactorForooshFooterItem[] items, bool visible)
        {
            double sourceTop = component.Top;
            if (visible)
            {
                // When showing, the strip is taken to start itemHeight above the component's top,
                // which is where the newly opened space lies.
                sourceTop = sourceTop - itemHeight;
            }
            // Values are rounded to two decimals, and the comparisons below round the component
            // values too, so tiny floating-point drift does not flip a boundary test.
            sourceTop = Math.Round(sourceTop, 2);
            itemHeight = Math.Round(itemHeight, 2);
            // The collection is copied into an array and sorted by Top, so both passes visit texts
            // from top to bottom. The Tozihat pass depends on this order to carry its shift
            // downward.
            StiComponent[] components = new StiComponent[((StiContainer)report.Pages["Page1"]).Components["FooterDataSource1"].Components.Count];

            ((StiContainer)report.Pages["Page1"]).Components["FooterDataSource1"].Components.CopyTo(components, 0);

            var sortedComponents = components.OrderBy(x => x.Top).ToList();

            foreach (var item in sortedComponents)
            {
                // An exception on a single component is swallowed, so the remaining components are
                // still processed.
                try
                {
                    if (item is StiText)
                    {
                        // A text is stretched when it overlaps the strip [sourceTop,
                        // sourceTop+itemHeight] and is taller than itemHeight. Example: with
                        // sourceTop 1.0 and itemHeight 0.2, a text at Top 0.8 with Height 0.5
                        // passes, because 0.8 ≤ 1.2, 1.0 ≤ 1.3 and 0.5 > 0.2. It grows to 0.7 when
                        // showing or shrinks to 0.3 when hiding.
                        if (Math.Round(((StiText)item).Top, 2) <= (sourceTop + itemHeight) && sourceTop <= Math.Round(((StiText)item).Top, 2) + Math.Round(((StiText)item).Height, 2) && Math.Round(((StiText)item).Height, 2) > itemHeight)
                        {
                            if (visible)
                            {
                                StiText stiText = (StiText)item;
                                stiText.Height += itemHeight;
                            }
                            else
                            {
                                // TozihatText shrinks only while its height is above 0.72; any
                                // other qualifying text always shrinks.
                                if (((StiText)item).Name != "TozihatText" || ((StiText)item).Height > .72)
                                {
                                    StiText stiText = (StiText)item;
                                    stiText.Height -= itemHeight;
                                }
                            }
                        }
                        else if (Math.Round(((StiText)item).Top, 2) >= Math.Round(sourceTop + itemHeight, 2) && items != null)
                        {
                            // This branch handles texts that start at or below the strip's bottom,
                            // and only when items is not null. With a null items array these texts
                            // keep their position.
                            bool tobeIgnored = false;
                            foreach (var footerItem in items)
                            {
                                // Each item is matched to a component by comparing its ToString()
                                // value with the component's Name. Matching texts keep their place
                                // because they are positioned separately.
                                if (footerItem.ToString() == ((StiText)item).Name)
                                {
                                    tobeIgnored = true;
                                }
                            }
                            if (tobeIgnored)
                                continue;
                            if (visible)
                            {
                                ((StiText)item).Top += itemHeight;
                            }
                            else
                            {

                                ((StiText)item).Top -= itemHeight;
                            }

                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
            // After the shift, texts can end up under the notes box. This pass moves any text that
            // straddles TozihatText's left edge and starts inside its vertical span to just below
            // it.
            if (((StiContainer)report.Pages["Page1"]).Components["FooterDataSource1"].Components["TozihatText"] != null)
            {
                StiText TozihatTextComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["FooterDataSource1"].Components["TozihatText"];
                double DowntozihatTextComponent = TozihatTextComponent.Top + TozihatTextComponent.Height;
                double shifedamount = 0;
                foreach (var item in sortedComponents)
                {

                    if (item is StiText)
                    {
                        if (((StiText)item).Name != "TozihatText")
                        {
                            // Once a shift amount is known, each later text in the same column at
                            // or below the box's top gets that same offset and skips the overlap
                            // test.
                            if (shifedamount > 0 && ((StiText)item).Top >= TozihatTextComponent.Top)
                            {
                                if ((((StiText)item).Left <= TozihatTextComponent.Left && ((StiText)item).Left + ((StiText)item).Width > TozihatTextComponent.Left) || (((StiText)item).Left >= TozihatTextComponent.Left && ((StiText)item).Left + ((StiText)item).Width < TozihatTextComponent.Left))
                                {
                                    ((StiText)item).Top = ((StiText)item).Top + shifedamount;
                                    continue;
                                }
                            }
                            // Example: TozihatText at Top 1.0 with Height 0.5 has its bottom at
                            // 1.5. A straddling text at 1.2 gets a shift amount of 0.3 and moves
                            // to 1.5, and later straddling texts are also pushed down by 0.3.
                            if (((StiText)item).Top >= TozihatTextComponent.Top && ((StiText)item).Top < DowntozihatTextComponent)
                            {
                                if ((((StiText)item).Left <= TozihatTextComponent.Left && ((StiText)item).Left + ((StiText)item).Width > TozihatTextComponent.Left) || (((StiText)item).Left >= TozihatTextComponent.Left && ((StiText)item).Left + ((StiText)item).Width < TozihatTextComponent.Left))
                                {
                                    shifedamount = DowntozihatTextComponent - ((StiText)item).Top;
                                    ((StiText)item).Top = ((StiText)item).Top + shifedamount;
                                }
                            }
                        }
                    }
                }
            }

            // The band shrinks only when hiding; showing relies on the band already being tall
            // enough.
            if (visible == false)
            {
                StiContainer footerDataSourceComponent = (StiContainer)((StiContainer)report.Pages["Page1"]).Components["FooterDataSource1"];
                footerDataSourceComponent.Height = footerDataSourceComponent.Height - itemHeight;
            }
        }

        /// <summary>
        /// Shows or hides the discount row and column, except on the "Receipt 5cm" page type, which
        /// is left as is. When shown, the discount and total rows get height 0.2 and the total is
        /// placed under the discount. When hidden, the total row takes over the discount's slot,
        /// and on A4 or A5 the discount column's width is split between the unit-price and total
        /// columns.
        /// </summary>
        public void FactorForooshVisibleTakhfif(StiReport report, bool takhfifVisible)
        {
            StiText TakhfifLabelComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["HeaderDataSource1"].Components["TakhfifLabel"];
            if (TakhfifLabelComponent == null)
                TakhfifLabelComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["ReportTitle"].Components["TakhfifLabel"];
            StiText TakhfifTextComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["DataDataSource1"].Components["TakhfifText"];
            StiText BahayeKolLabelComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["HeaderDataSource1"].Components["BahayeKolLabel"];
            if (BahayeKolLabelComponent == null)
                BahayeKolLabelComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["ReportTitle"].Components["BahayeKolLabel"];
            StiText BahayeKolTextComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["DataDataSource1"].Components["BahayeKolText"];

            StiText TakhfifLabelComponent1 = (StiText)((StiContainer)report.Pages["Page1"]).Components["HeaderDataSource1"].Components["TakhfifLabel1"];
            if (TakhfifLabelComponent1 == null)
                TakhfifLabelComponent1 = (StiText)((StiContainer)report.Pages["Page1"]).Components["ReportTitle"].Components["TakhfifLabel1"];
            StiText TakhfifTextComponent1 = (StiText)((StiContainer)report.Pages["Page1"]).Components["DataDataSource1"].Components["TakhfifText1"];
            StiText BahayeKolLabelComponent1 = (StiText)((StiContainer)report.Pages["Page1"]).Components["HeaderDataSource1"].Components["BahayeKolLabel1"];
            if (BahayeKolLabelComponent1 == null)
                BahayeKolLabelComponent1 = (StiText)((StiContainer)report.Pages["Page1"]).Components["ReportTitle"].Components["BahayeKolLabel1"];
            StiText BahayeKolTextComponent1 = (StiText)((StiContainer)report.Pages["Page1"]).Components["DataDataSource1"].Components["BahayeKolText1"];
            StiText BahayeVahedLabelComponent1 = (StiText)((StiContainer)report.Pages["Page1"]).Components["HeaderDataSource1"].Components["BahayeVahedLabel1"];
            if (BahayeVahedLabelComponent1 == null)
                BahayeVahedLabelComponent1 = (StiText)((StiContainer)report.Pages["Page1"]).Components["ReportTitle"].Components["BahayeVahedLabel1"];
            StiText BahayeVahedTextComponent1 = (StiText)((StiContainer)report.Pages["Page1"]).Components["DataDataSource1"].Components["BahayeVahedText1"];

            if (printSettings.FactorForooshPageType != "Receipt 5cm")
            {

                if (takhfifVisible)
                {

                    if (TakhfifLabelComponent != null)
                        TakhfifLabelComponent.Height = 0.2;
                    if (TakhfifTextComponent != null)
                        TakhfifTextComponent.Height = 0.2;
                    if (BahayeKolLabelComponent != null)
                    {
                        // The total row is positioned relative to the discount components, so this
                        // branch expects those components to exist whenever the total components
                        // do.
                        BahayeKolLabelComponent.Top = TakhfifLabelComponent.Top + TakhfifLabelComponent.Height;
                        BahayeKolLabelComponent.Height = 0.2;
                    }
                    if (BahayeKolTextComponent != null)
                    {
                        // The total text is placed at a fixed Top of 0.2 inside its data band and
                        // takes the discount text's font, so the two stacked values look the same.
                        BahayeKolTextComponent.Top = 0.2;
                        BahayeKolTextComponent.Height = 0.2;
                        BahayeKolTextComponent.Font = TakhfifTextComponent.Font;
                    }
                }
                else
                {
                    if (BahayeKolLabelComponent != null)
                    {
                        // The total takes over the discount's top and adds the discount's height
                        // to its own. For example, a discount label at Top 0.2 with Height 0.2 and
                        // a total label with Height 0.2 give a total at Top 0.2 with Height 0.4.
                        // This has to happen before the discount heights are zeroed below.
                        BahayeKolLabelComponent.Top = TakhfifLabelComponent.Top;
                        BahayeKolLabelComponent.Height = BahayeKolLabelComponent.Height + TakhfifLabelComponent.Height;
                    }
                    if (BahayeKolTextComponent != null)
                    {
                        BahayeKolTextComponent.Top = TakhfifTextComponent.Top;
                        BahayeKolTextComponent.Height = BahayeKolTextComponent.Height + TakhfifTextComponent.Height;
                    }
                    if (TakhfifLabelComponent != null)
                        TakhfifLabelComponent.Height = 0;
                    if (TakhfifTextComponent != null)
                        TakhfifTextComponent.Height = 0;
                    if (printSettings.FactorForooshPageType == "A4" || printSettings.FactorForooshPageType == "A5")
                    {
                        // If the discount column label is missing, takhfifWidth stays 0 and the
                        // neighbouring columns are not changed. Example: a width of 1.0 moves the
                        // unit-price column 0.5 to the left and widens it by 0.5, and widens the
                        // total column by 0.5 without moving its Left.
                        double takhfifWidth = 0;
                        if (TakhfifLabelComponent1 != null)
                        {
                            takhfifWidth = TakhfifLabelComponent1.Width;
                            TakhfifLabelComponent1.Width = 0;
                        }
                        if (TakhfifTextComponent1 != null)
                        {
                            TakhfifTextComponent1.Width = 0;
                        }
                        if (BahayeVahedLabelComponent1 != null)
                        {
                            BahayeVahedLabelComponent1.Left = BahayeVahedLabelComponent1.Left - takhfifWidth / 2;
                            BahayeVahedLabelComponent1.Width = BahayeVahedLabelComponent1.Width + takhfifWidth / 2;
                        }
                        if (BahayeVahedTextComponent1 != null)
                        {
                            BahayeVahedTextComponent1.Left = BahayeVahedTextComponent1.Left - takhfifWidth / 2;
                            BahayeVahedTextComponent1.Width = BahayeVahedTextComponent1.Width + takhfifWidth / 2;
                        }
                        if (BahayeKolLabelComponent1 != null)
                        {
                            BahayeKolLabelComponent1.Width = BahayeKolLabelComponent1.Width + takhfifWidth / 2;
                        }
                        if (BahayeKolTextComponent1 != null)
                        {
                            BahayeKolTextComponent1.Width = BahayeKolTextComponent1.Width + takhfifWidth / 2;
                        }
                    }
                }
            }

            // As in the header method, a compile error is logged and rendering still goes ahead.
            try
            {
                report.Compile();
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogError(new LogData(Common.LogEnumManger.Instance.ExceptionLogIDCreator(Common.LogExceptionID.ID_FactorService), MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
            }
            report.Render(false);
        }

        /// <summary>
        /// Fills the tax-related footer fields from the current Factor. Unlike the visibility
        /// methods, it neither compiles nor renders the report.
        /// </summary>
        public void FactorForooshVisibleMaliatItems(StiReport report)
        {
            StiText ShenasehHafezehMaliatiTextComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["FooterBand1"].Components["ShenasehHafezehMaliatiText"];
            StiText SerialSandooghTextComponent = (StiText)((StiContainer)report.Pages["Page1"]).Components["FooterBand1"].Components["SerialSandooghText"];
            if (SerialSandooghTextComponent != null)
                SerialSandooghTextComponent.Text = Forooshgah.Helper.PublicFunctions.GetSerialSandoogh();

            // The tax memory ID comes from the VahedSenfi row whose ID matches the invoice's
            // branch; the expression expects such a row to exist.
            if (ShenasehHafezehMaliatiTextComponent != null)
                ShenasehHafezehMaliatiTextComponent.Text = ForooshgahContext.VahedSenfi.Where(x => x.ID == Factor.Shobeh.ID).FirstOrDefault().ShenasehHafezehMaliati;

            StiBarCode bar = (StiBarCode)((StiContainer)report.Pages["Page1"]).Components["FooterBand1"].Components["CodeZedeJalBarCode"];
            if (bar != null)
            {
                // A null or empty code hides the barcode with height 0; otherwise it is shown at
                // height 1 and given the code as its value.
                if (string.IsNullOrEmpty(Factor.CodeZedeJal))
                {
                    bar.Height = 0;
                }
                else
                {
                    bar.Height = 1;
                    bar.Code.Value = Factor.CodeZedeJal;
                }
            }
        }
    }
}
