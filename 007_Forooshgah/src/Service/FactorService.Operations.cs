/*
 * Carries out the main actions on the current Factor: non-cash settlement, cancellation (Ebtal),
 * suspension (Taligh), the SMS sent after a sale, and posting or querying the invoice with the tax
 * system. It also builds report bytes and handles report printing. ProvideJsonData builds the
 * request body that PostFactorToSamanehMovdian sends. PostFactorToSamanehMovdian and
 * GetFactorStatus each reload the shared tissToken field before using it. Most paths end by
 * writing status fields on Factor and calling Factor.Save. GetFactorReportTemp caches each built
 * report as a .tmp file, and later calls read that file instead of building the report again.
 */
using Commons.Foundation;
using Commons.Reactive;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.UIModel;
using Forooshgah.View;
using Forooshgah.ViewModel.Dialog;
using Mercury.Framework;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows;

namespace Forooshgah.Service
{
    public partial class FactorService
    {
        /// <summary>
        /// Copies whatever remains of the stream, from its current position, into a memory buffer
        /// and returns it as an array. The input stream is left open, so the caller still owns it.
        /// </summary>
        public byte[] ReadFully(Stream input)
        {
            using (var ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Builds an unsaved sale factor with two rows of 2000 and 10000, which add up to the 12000
        /// written into SarJam, Mandeh and JamGhablAzKasrVaEzafeh. Unit, sale type and party are
        /// the first entries in ForooshgahContext. The party is the context's own object, so the
        /// address and telephone set below change that object in memory.
        /// </summary>
        private EList<RadifSanadKala> CreateDemoData()
        {
            FactorForoosh factor = new FactorForoosh { ID = 1 };
            factor.ShomarehSanad = 1;
            factor.TarikhShamsi = "1390/02/01";
            factor.KhordehPool = 900;
            factor.MablaghTasvieh = 0;
            factor.Mandeh = 12000;
            factor.JamGhablAzKasrVaEzafeh = 12000;
            factor.SarJam = 12000;
            factor.ShomarehSanadMarja = 0;
            factor.NoeForoosh = ForooshgahContext.NoeForoosh.FirstOrDefault();
            factor.Tarikh = DateTime.Now;
            factor.TarikhFactorAsli = DateTime.Now;
            factor.Sandooghdar = ForooshgahContext.LoggedInSandooghdar;
            factor.TarafMoghabel = ForooshgahContext.TarafHesabBirooni.FirstOrDefault();
            factor.TarafMoghabel.Adress = "تهران ، میدان ونک";
            factor.TarafMoghabel.Telephone = "0211234567";

            Kala kala1 = new Kala { ID = 1, Onvan = "تست 1", Gheymat = 2000, GheymatForoosh = 2000, Vahed = ForooshgahContext.VahedKala.FirstOrDefault(), VahedAnbar = ForooshgahContext.VahedKala.FirstOrDefault() };
            Kala kala2 = new Kala { ID = 2, Onvan = "تست 2", Gheymat = 10000, GheymatForoosh = 10000, Vahed = ForooshgahContext.VahedKala.FirstOrDefault(), VahedAnbar = ForooshgahContext.VahedKala.FirstOrDefault() };
            RadifFactorForoosh rad1 = new RadifFactorForoosh { ID = 1, Meghdar = 1, BahayeVahed = 2000, Takhfif = 0, BahayeKol = 2000, Maliat = 0, Sanad = factor, Kala = kala1, Vahed = ForooshgahContext.VahedKala.FirstOrDefault() };
            RadifFactorForoosh rad2 = new RadifFactorForoosh { ID = 2, Meghdar = 1, BahayeVahed = 10000, Takhfif = 0, BahayeKol = 10000, Maliat = 0, Sanad = factor, Kala = kala2, Vahed = ForooshgahContext.VahedKala.FirstOrDefault() };

            EList<RadifSanadKala> list = new EList<RadifSanadKala>();
            list.Add(rad1);
            list.Add(rad2);
            return list;
        }

        /// <summary>
        /// Printing handler for a Stimulsoft report. It sets zero copies, an empty printer name and
        /// an Abort dialog result. It then opens the application's own print dialog, passing
        /// ReportPrinter and ReportCount. When that dialog returns, it closes the report preview
        /// window.
        /// </summary>
        private void CompiledReport_Printing(object sender, EventArgs e)
        {
            var report = sender as StiReport;
            report.PrinterSettings.Copies = 0;
            report.PrinterSettings.PrinterName = "";
            report.PrinterSettings.PrintDialogResult = System.Windows.Forms.DialogResult.Abort;

            WindowDialogService service = new WindowDialogService();
            PrintViewModel vm = new PrintViewModel(report, ReportPrinter, ReportCount);
            service.ShowDialog("چاپ", vm);

            // for closing preview report
            foreach (Window item in App.Current.Windows)
            {
                // The viewer window is found by comparing its full type name as text. The loop
                // returns after the first match, so at most one window is closed.
                if (item.GetType().ToString() == "Stimulsoft.Report.Viewer.StiWpfViewerWindow")
                {
                    item.Close();
                    return;
                }
            }
        }

        /// <summary>
        /// Builds a non-cash settlement for Factor and adds the caller's receipt or payment rows to
        /// it. It then attaches the settlement, validates, and asks the user about any row
        /// warnings. Factor is confirmed only when both validity flags hold. Returns true only
        /// after the confirm and the follow-up call below have run.
        /// </summary>
        public bool TasviehGheyrNaghdi(EList<RadifSanadDaryaftPardakht> radifSanadDaryaftPardakhtList, bool ezafehVariziPardakhtShavad)
        {
            var tasvieh = Factor.TasviehGheyrNaghdi(false, false);

            // The two flags are set only when the settlement object is a Daryaft. Any other
            // settlement type just receives the rows.
            if (tasvieh is Daryaft)
            {
                ((Daryaft)tasvieh).KasrAzTalabAutomatically = true;
                ((Daryaft)tasvieh).EzafehVariziPardakhtShavad = ezafehVariziPardakhtShavad;
            }

            foreach (var item in radifSanadDaryaftPardakhtList)
            {
                tasvieh.Radifha.Add(item);
            }

            // The settlement is attached before validation, so the checks below run against it. It
            // stays attached even when the method later returns false.
            Factor.Tasvieh = tasvieh;

            Factor.Validate();
            // Declining the warnings returns false without confirming and without showing the
            // error list.
            if (!ShowWarnings())
                return false;

            if (Factor.IsValid && Factor.IsSemanticallyValid)
            {
                // Confirm runs inside UnitOfWork.Run. The follow-up for orders runs only after
                // that call returns without throwing.
                UnitOfWork.Run(() => Factor.Confirm());
                AutomaticFactorWhenSefareshIsTasviehShodeh();
                return true;
            }
            else
            {
                PersianRadWindow.ShowErrors(Factor as Sanad);
                return false;
            }
        }

        /// <summary>
        /// Builds the tax-system invoice as JSON text by concatenating strings. The object holds a
        /// fresh id, three true flags, a header, a body array with one entry per row, and a
        /// payments array with one entry whose fields are all null. Numeric fields are cast to int,
        /// so fractions are dropped: a unit price of 2000.75 is sent as 2000. ins == 3 changes the
        /// invoice number and the total, as shown below.
        /// </summary>
        public string ProvideJsonData(int ins, string irTaxId)
        {
            var income = Guid.NewGuid();
            // irTaxId becomes the bare JSON literal null when missing, and a quoted, escaped
            // string otherwise.
            var dataIrTaxId = irTaxId == null ? "null" : JsonConvert.ToString(irTaxId);
            // Each row object ends in "}," except the last, which ends in "}". This keeps the
            // array valid JSON. With no rows the result is an empty array.
            string body = "\"body\": [";
            var items = Factor.Radifha.ToList();
            int irtavieh = 0;
            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];
                // irtavieh adds up the truncated per-row totals. For example, rows of 2180.6 and
                // 10900.4 give 2180 + 10900 = 13080. It is only used as tbill when ins == 3.
                irtavieh += (int)item.BahayeKolBaEzafatVaKosoor;
                // Rates are sent as whole percentages: a DarsadMaliat of 0.09 gives vra 9. Text
                // values go through JsonConvert.ToString, so they are quoted and escaped.
                body += @"{""sstid"":" + JsonConvert.ToString(item.Kala.ShenasehMaliati) + @",""sstt"":" + JsonConvert.ToString(item.Kala.Onvan) + @",""am"": " + (int)item.Meghdar + @",""mu"":null,""nw"": null,""fee"":" + (int)item.BahayeVahed + @",""cfee"": null,""cut"": null,""exr"": null,""ssrv"": null,""sscv"": null,""prdis"": null,""dis"": " + (int)item.Takhfif + @",""adis"": null,""vra"":" + (int)(item.DarsadMaliat * 100) + @",""vam"":" + (int)item.Maliat + @",""odt"":""عوارض"",""odr"": " + (int)(item.DarsadAvarez * 100) + @",""odam"":" + (int)item.Avarez + @",""olt"": null,""olr"": null,""olam"": null,""consfee"": null,""spro"": null,""bros"": null,""tcpbs"": null,""cop"": null,""vop"": null,""bsrn"": null,""tsstam"":" + (int)item.BahayeKolBaEzafatVaKosoor + @",""pspd"": null" + (i == items.Count - 1 ? "}" : "},");
            }
            body = body + @"],";

            // indatim takes ConfirmDateString with each slash replaced by a dash. inno is the
            // factor ID, plus 100000 when ins == 3, so ID 42 becomes 100042. tbill is irtavieh
            // when ins == 3; otherwise it is SarJam minus KhordehPool, so 12000 and 900 give
            // 11100.
            string header = @"""header"": {""taxid"":null,""indatim"":""" + (Factor as EntityObject).ConfirmDateString.Replace("/", "-") + @""",""indati2m"": null,""inty"":2,""inno"":" + (ins == 3 ? 100000 + (Factor as SanadKala).ID : (Factor as SanadKala).ID) + @",""irtaxid"":" + dataIrTaxId + @",""inp"": 1,""ins"":" + ins + @",""tins"":" + JsonConvert.ToString(ForooshgahContext.VahedSenfiJari.CodeEghtesadiJadid) + @",""tinb"":null,""tob"": null,""sbc"": null,""bid"": null,""bpc"": null,""bbc"": null,""bpn"": null,""ft"": null,""scln"": null,""scc"": null,""crn"": null,""cdcn"": null,""cdcd"": null,""billid"": null,""tprdis"":null,""tdis"":" + (int)(Factor as SanadKala).MablaghTakhfif + @",""tadis"": null,""tvam"": " + (int)Factor.JamMaliat + @",""todam"": " + (int)Factor.JamAvarez + @",""tbill"": " + (ins == 3 ? irtavieh : (int)(Factor.SarJam - Factor.KhordehPool)) + @",""tonw"": null,""torv"": null,""tocv"": null,""setm"": null,""cap"": null,""insp"": null,""tvop"": null,""tax17"": null},";

            string payments = @"""payments"": [{""invoice"": null,""iinn"": null,""acn"": null,""trmn"": null,""pmt"": null,""trn"": null,""pcn"": null,""pid"": null,""pdt"": null,""pv"": null}]";

            // The header and body strings each end with a comma, which is why they can be joined
            // straight before payments. Guid.NewGuid gives every call a different id.
            return @"{""id"": """ + income + @""",""retry"": true,""autofill"": true,""encrypted"": true," + header + body + payments + "}";
        }

        /// <summary>
        /// Runs only for FactorForoosh or Sefaresh. It also needs the auto-send setting on, a
        /// non-empty message template and a non-empty party mobile number. Any exception is logged
        /// without showing a window, and TaxStatus is cleared.
        /// </summary>
        public void SendSMS()
        {
            if (!(Factor is FactorForoosh || Factor is Sefaresh))
                return;

            using (var sh = new SessionHandler())
            {
                if (sh.Session.GetSettings<GeneralSettings>().AutosendSMSAfterFactor)
                {
                    var settings = sh.Session.GetUserSettings<SmsIrSetting>();

                    if (!string.IsNullOrEmpty(settings.AfterFactorSMS) && !string.IsNullOrEmpty(Factor.TarafMoghabel.TelephoneHamrah))
                    {
                        try
                        {
                            // Placeholders are replaced only when the template contains one of the
                            // title, first-name or last-name placeholders. In the other branch the
                            // template is sent unchanged, so the number, date and price
                            // placeholders stay as written.
                            if (settings.AfterFactorSMS.Contains("#عنوان") || settings.AfterFactorSMS.Contains("#نام") || settings.AfterFactorSMS.Contains("#خانوادگی"))
                            {
                                TarafHesab tarafHesab = Factor.TarafMoghabel;
                                // The title is empty unless the party is a ShakhsHaghighi with a
                                // non-null Jensiyat. Jensiyat.Mard picks the first title word, and
                                // any other value picks the second.
                                var text = settings.AfterFactorSMS.Replace(@"#عنوان",
                                    (tarafHesab as ShakhsHaghighi)?.Jensiyat == null ?
                                    "" :
                                        ((tarafHesab as ShakhsHaghighi).Jensiyat == Jensiyat.Mard ?
                                        "آقای" :
                                        "خانم"));
                                text = text.Replace(@"#نام", tarafHesab.Nam);
                                // The last name is only filled for a ShakhsHaghighi. For any other
                                // party type the placeholder becomes empty.
                                text = text.Replace(@"#خانوادگی", tarafHesab is ShakhsHaghighi ? tarafHesab.NamKhanevadegi : "");
                                text = text.Replace("#شماره", Factor.ShomarehSanad.ToString());
                                text = text.Replace("#تاریخ", Factor?.TarikhShamsi?.ToString() ?? "");
                                // SarJam is formatted with group separators, so 12000 becomes
                                // 12,000.
                                text = text.Replace("#قیمت", Factor?.SarJam.ToString("#,#") ?? "0");
                                IPE.SmsIrClient.SmsIr smsIrSender = new IPE.SmsIrClient.SmsIr(settings.ApiKey);
                                // SmsNumber is converted to a long sender number, and the message
                                // goes to a single recipient, the party's mobile number.
                                smsIrSender.BulkSendAsync(Convert.ToInt64(settings.SmsNumber), text, new[] { tarafHesab.TelephoneHamrah });
                            }
                            else
                            {
                                IPE.SmsIrClient.SmsIr smsIrSender = new IPE.SmsIrClient.SmsIr(settings.ApiKey);
                                smsIrSender.BulkSendAsync(Convert.ToInt64(settings.SmsNumber), settings.AfterFactorSMS, new[] { Factor.TarafMoghabel.TelephoneHamrah });
                            }
                            return;
                        }
                        catch (Exception ex)
                        {
                            // The window flag is switched off only around Handle, so this error is
                            // handled silently. The flag is restored to true afterwards.
                            ExceptionHandler.ShowExceptionWindow = false;
                            ExceptionHandler.Handle(ex);
                            ExceptionHandler.ShowExceptionWindow = true;
                            Log.Logger.LogManager.Instance.LogError(new Log.Logger.LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_FactorService), MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                            Factor.TaxStatus = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends Factor to the tax system. ins == 3 selects the cancellation fields (TaxCancel*);
        /// every other value uses the main Tax* fields. If the system is inactive, the method does
        /// nothing. Auto-send off, no token, no org id, or a row without a tax ID marks the
        /// matching side NOT SENT and saves. Because the method is async void, callers carry on
        /// before the request completes.
        /// </summary>
        public async void PostFactorToSamanehMovdian(int ins, string irTaxId = null)
        {
            if (!SamanehMoadianIsActive)
            {
                return;
            }

            using (var sh = new SessionHandler())
            {
                // With auto-send off the factor is still saved as NOT SENT. That status is how it
                // shows up as unsent later.
                if (!sh.Session.GetSettings<GeneralSettings>().AutosendFactorToDaraei)
                {
                    if (ins == 3)
                    {
                        Factor.TaxCancelSendStatus = false;
                        Factor.TaxCancelStatus = "NOT SENT";
                    }
                    else
                    {
                        Factor.TaxSendStatus = false;
                        Factor.TaxStatus = "NOT SENT";
                    }

                    Factor.Save();
                    return;
                }
            }

            // With branches enabled the token comes from the current branch's VahedSenfi,
            // otherwise from the first one. orgId and the invoice's tins come from the same one.
            tissToken = ConfigHelper.GetShobeh() ? ForooshgahContext.VahedSenfi.Where(x => x.ID == App.ShobehJari).FirstOrDefault().TaxTissToken : ForooshgahContext.VahedSenfi.FirstOrDefault().TaxTissToken;
            // tissToken is a shared field. GetFactorStatus reloads it the same way, so the last
            // caller's value is what the field holds.
            if (string.IsNullOrEmpty(tissToken))
            {
                if (ins == 3)
                {
                    Factor.TaxCancelSendStatus = false;
                    Factor.TaxCancelStatus = "NOT SENT";
                }
                else
                {
                    Factor.TaxSendStatus = false;
                    Factor.TaxStatus = "NOT SENT";
                }

                Factor.Save();
                return;
            }

            var orgId = ForooshgahContext.VahedSenfiJari.CodeEghtesadiJadid;
            // An org id of "0" counts the same as an empty one.
            if (string.IsNullOrEmpty(orgId) || orgId == "0")
            {
                if (ins == 3)
                {
                    Factor.TaxCancelSendStatus = false;
                    Factor.TaxCancelStatus = "NOT SENT";
                }
                else
                {
                    Factor.TaxSendStatus = false;
                    Factor.TaxStatus = "NOT SENT";
                }
                Factor.Save();
                return;
            }

            // A single row whose goods have no tax ID blocks the whole invoice. The error message
            // is stored on the side chosen by ins.
            if (Factor.Radifha.Where(x => string.IsNullOrEmpty(x.Kala.ShenasehMaliati)).Any())
            {
                if (ins == 3)
                {
                    Factor.TaxCancelSendStatus = false;
                    Factor.TaxCancelStatus = "NOT SENT";
                    Factor.TaxCancelErrorMessage = "برخی کالاها فاقد شناسه مالیاتی هستند!";
                }
                else
                {
                    Factor.TaxSendStatus = false;
                    Factor.TaxStatus = "NOT SENT";
                    Factor.TaxErrorMessage = "برخی کالاها فاقد شناسه مالیاتی هستند!";
                }
                Factor.Save();
                return;
            }

            string url = "https://portal.tisstsp.ir/api/invoices/sync";

            using (HttpClient client = new HttpClient())
            {
                // The token goes in a Bearer header and the org id in X-OrgId. The client is
                // disposed when the using block ends.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tissToken);
                client.DefaultRequestHeaders.Add("X-OrgId", orgId);
                HttpContent postData = new StringContent(ProvideJsonData(ins, irTaxId), Encoding.UTF8, "application/json");

                try
                {
                    HttpResponseMessage response = await client.PostAsync(url, postData);
                    string responseContent = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        if (ins == 3)
                        {
                            Factor.TaxCancelSendStatus = true;
                            Factor.TaxCancelStatus = "SENT";
                            // taxId and referenceNumber are parsed only when the raw response text
                            // contains the key. Otherwise the field is set to the key's own name.
                            Factor.TaxCancelId = responseContent.Contains("taxId") ? JObject.Parse(responseContent)["taxId"].ToString() : "taxId";
                            Factor.TaxCancelReferenceNumber = responseContent.Contains("referenceNumber") ? JObject.Parse(responseContent)["referenceNumber"].ToString() : "referenceNumber";
                        }
                        else
                        {
                            Factor.TaxSendStatus = true;
                            Factor.TaxStatus = "SENT";
                            Factor.TaxId = responseContent.Contains("taxId") ? JObject.Parse(responseContent)["taxId"].ToString() : "taxId";
                            Factor.TaxReferenceNumber = responseContent.Contains("referenceNumber") ? JObject.Parse(responseContent)["referenceNumber"].ToString() : "referenceNumber";
                        }
                        Factor.Save();
                    }
                    else
                    {
                        // These four codes only show the numeric code and its name, for example
                        // "401 , Unauthorized". The method then returns without changing the
                        // status or saving.
                        if (response.StatusCode == HttpStatusCode.InternalServerError || response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                        {
                            PersianRadWindow.Error(((int)response.StatusCode).ToString() + " , " + response.StatusCode.ToString());
                            return;
                        }
                        // For other failures, details is read as a string and its first and last
                        // characters are removed before message is parsed. For example,
                        // [{"message":"x"}] becomes {"message":"x"}, which yields x.
                        var details = responseContent.Contains("details") ? JObject.Parse(responseContent)["details"].ToString() : "";
                        var braceRemoved = details.Substring(1, details.Length - 2);
                        var messagePart = braceRemoved.Contains("message") ? JObject.Parse(braceRemoved)["message"].ToString() : "";

                        if (ins == 3)
                        {
                            Factor.TaxCancelErrorMessage = messagePart;
                            Factor.TaxCancelStatus = "NOT SENT";
                        }
                        else
                        {
                            Factor.TaxErrorMessage = messagePart;
                            Factor.TaxStatus = "NOT SENT";
                        }
                        Factor.Save();
                        PersianRadWindow.Error(messagePart);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ShowExceptionWindow = false;
                    ExceptionHandler.Handle(ex);
                    ExceptionHandler.ShowExceptionWindow = true;
                    Log.Logger.LogManager.Instance.LogError(new Log.Logger.LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_FactorService), MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));

                    // A request that never reached the server is recognised by its exception text.
                    // It only gets a connectivity message, and the factor's status is left as it
                    // was.
                    if (ex.Message == "An error occurred while sending the request.")
                    {
                        PersianRadWindow.Error("ارسال با مشکل مواجه شد، لطفا از برقراری ارتباط اینترنت خود اطمینان حاصل کنید.");
                        return;
                    }

                    // Any other exception marks the chosen side NOT SENT, stores the exception
                    // text, saves, and shows a general failure message.
                    if (ins == 3)
                    {
                        Factor.TaxCancelSendStatus = false;
                        Factor.TaxCancelStatus = "NOT SENT";
                        Factor.TaxCancelErrorMessage = ex.Message;
                    }
                    else
                    {
                        Factor.TaxSendStatus = false;
                        Factor.TaxStatus = "NOT SENT";
                        Factor.TaxErrorMessage = ex.Message;
                    }
                    Factor.Save();
                    PersianRadWindow.Error("ارسال فاکتور به سامانه مودیان با مشکل مواجه شد!");
                }
            }
        }

        /// <summary>
        /// Asks the tax system for the status of one reference and writes it to TaxStatus. It
        /// returns early, without saving, when there is no token or referenceId is null.
        /// </summary>
        public async void GetFactorStatus(string referenceId)
        {
            tissToken = ConfigHelper.GetShobeh() ? ForooshgahContext.VahedSenfi.Where(x => x.ID == App.ShobehJari).FirstOrDefault().TaxTissToken : ForooshgahContext.VahedSenfi.FirstOrDefault().TaxTissToken;
            if (string.IsNullOrEmpty(tissToken))
            {
                return;
            }

            if (referenceId == null)
            {
                return;
            }

            string url = "https://portal.tisstsp.ir/api/inquiry/byReferenceId";

            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tissToken);
                client.DefaultRequestHeaders.Add("X-OrgId", ForooshgahContext.VahedSenfiJari.CodeEghtesadiJadid);
                // referenceId is placed between brackets exactly as given, so 123 is sent as
                // [123]. A textual id is sent as it stands.
                HttpContent postData = new StringContent("[" + referenceId + "]", Encoding.UTF8, "application/json");

                try
                {
                    HttpResponseMessage response = await client.PostAsync(url, postData);
                    string responseContent = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        // TaxStatus gets the Status value when the response text contains that
                        // key. It is null otherwise, and also null on a failed status or an
                        // exception.
                        Factor.TaxStatus = responseContent.Contains("Status") ? JObject.Parse(responseContent)["Status"].ToString() : null;
                    }
                    else
                    {
                        Factor.TaxStatus = null;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ShowExceptionWindow = false;
                    ExceptionHandler.Handle(ex);
                    ExceptionHandler.ShowExceptionWindow = true;
                    Log.Logger.LogManager.Instance.LogError(new Log.Logger.LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_FactorService), MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                    Factor.TaxStatus = null;
                }
            }
            // Save runs after the using block, so the status is saved on success, on failure and
            // after a caught exception.
            Factor.Save();
        }

        /// <summary>
        /// Joins the Value of every row's PropertyWarnings, one per line, skipping rows where that
        /// collection is null. When any text was collected, it appends a question and returns the
        /// user's answer. With no warnings it returns true without asking.
        /// </summary>
        private bool ShowWarnings()
        {
            string warning = "";

            foreach (var radifDiscount in Factor.Radifha)
            {
                if (radifDiscount.PropertyWarnings != null)
                {
                    foreach (var item in radifDiscount.PropertyWarnings)
                    {
                        warning += item.Value + Environment.NewLine;
                    }
                }
            }

            if (warning.Length > 0)
            {
                warning += @"آیا فاکتور را با همین مشخصات ذخیره می کنید؟";
                return PersianRadWindow.Confirm(warning);
            }

            return true;
        }

        /// <summary>
        /// Cancels Factor after up to two confirmations. Errors collected for the cancellation stop
        /// it; warnings need a second yes. On success every row is marked Deleted, and a message
        /// tells the user how any settled amount should be handled.
        /// </summary>
        public bool Ebtal()
        {
            if (!PersianRadWindow.Confirm("آیا از ابطال فاکتور اطمینان دارید؟"))
                return false;

            // EbtalAvailable is called before EbtalErrors and EbtalWarnings are read, and errors
            // are checked first.
            Factor.EbtalAvailable();

            if (Factor.EbtalErrors.Length > 0)
            {
                PersianRadWindow.Error(Factor.EbtalErrors);
                return false;
            }
            else if (Factor.EbtalWarnings.Length > 0)
            {
                if (!PersianRadWindow.Confirm(Factor.EbtalWarnings + Environment.NewLine + "آیا از ابطال فاکتور اطمینان دارید؟"))
                    return false;
            }

            // The settled amount is read before Ebtal runs, so the final message uses the amount
            // as it was before cancellation.
            var tMablaq = (Factor as SanadKala).MablaghTasvieh;

            try
            {
                Factor.Ebtal();

                // Only ApplicationException is caught and shown. Any other exception leaves this
                // method.
                Factor.Radifha.ForEach(i => i.State = EntityState.Deleted);
            }
            catch (ApplicationException ex)
            {
                PersianRadWindow.Error(ex.Message);
                return false;
            }

            string msg = "عملیات ابطال فاکتور با موفقیت انجام شد";
            // A positive amount adds one line, for example 1500000 shown as 1,500,000. For a
            // IsMotefaregheh party, FactorForoosh and OdatKharid tell the user to pay cash back,
            // and other factor types tell them to collect cash. Any other party is sent to its own
            // settlement screen instead.
            if (tMablaq > 0)
            {
                msg +=
                Environment.NewLine +
                (Factor.TarafMoghabel.IsMotefaregheh ?
                ((Factor is FactorForoosh) || (Factor is OdatKharid) ?
                string.Format("مبلغ {0:#,#} بصورت نقد به طرف حساب بازگردانده شود", tMablaq) :
                string.Format("مبلغ {0:#,#} بصورت نقد از طرف حساب دریافت شود", tMablaq)) :
                "برای تسویه حساب فاکتور، به قسمت تسویه حساب طرف حساب مراجعه کنید");
            }

            PersianRadWindow.Message(msg);

            return true;
        }

        /// <summary>
        /// Suspends Factor. When receipt rows are given, they are first wrapped in a non-cash
        /// settlement and attached, which happens before TalighAvailable is read. A suspended
        /// factor is validated with ValidateForTaligh and saved, not confirmed. Returns false if it
        /// is not available or not valid.
        /// </summary>
        public bool Taligh(EList<RadifSanadDaryaftPardakht> radifSanadDaryaftPardakhtList)
        {
            // if user enter receive info
            if (radifSanadDaryaftPardakhtList != null && radifSanadDaryaftPardakhtList.Count > 0)
            {
                var tasvieh = Factor.TasviehGheyrNaghdi(false, false);
                foreach (var item in radifSanadDaryaftPardakhtList)
                {
                    tasvieh.Radifha.Add(item);
                }
                Factor.Tasvieh = tasvieh;
            }

            if (!Factor.TalighAvailable)
            {
                PersianRadWindow.Error("فاکتور نباید هیچ پرداختی داشته باشد");
                return false;
            }

            Factor.ValidateForTaligh();

            if (Factor.IsValid && Factor.IsSemanticallyValid)
            {
                Factor.Save();
                PersianRadWindow.Message("فاکتور جاری تعلیق شد" + Environment.NewLine +
                                         "برای بازگشتن به این فاکتور از منوی فاکتورهای معلق استفاده نمایید");
                return true;
            }
            else
            {
                PersianRadWindow.ShowErrors(Factor as Sanad);
                return false;
            }
        }

        /// <summary>
        /// Path under the machine-wide application data folder, named after the executing assembly,
        /// with a Report subfolder. It is worked out again on each read.
        /// </summary>
        public static String ReportFolder
        {
            get
            {
                return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData)
                                    , Assembly.GetExecutingAssembly().GetName().Name, "Report");
            }
        }

        /// <summary>
        /// Returns report bytes for reportName, cached on disk. An existing cache file is returned
        /// as read; if reading it throws, the error goes to the console and null is returned.
        /// Otherwise the embedded resource is loaded and given the database connection. Its layout
        /// is adjusted for the factor type, then it is compiled, rendered, saved to the cache and
        /// returned. The cache is keyed only by name, so the choices made on the first build are
        /// what later calls return, whatever Factor is then.
        /// </summary>
        public byte[] GetFactorReportTemp(string reportName)
        {
            if (!Directory.Exists(ReportFolder))
            {
                Directory.CreateDirectory(ReportFolder);
            }

            // Every ".mrt" in the name becomes ".tmp", so "Factor.mrt" is cached as "Factor.tmp".
            string reportTempPath = Path.Combine(ReportFolder, reportName.Replace(".mrt", ".tmp"));
            byte[] bufBlob = null;

            if (File.Exists(reportTempPath))
            {
                try
                {
                    bufBlob = File.ReadAllBytes(reportTempPath);
                }
                catch (Exception e)
                {
                    Console.Write(e);
                }

            }
            else
            {
                var assembly = Assembly.GetExecutingAssembly();
                var resources = assembly.GetManifestResourceNames();
                // The resource is looked up by the exact reportName, and the buffer is sized from
                // the stream's Length.
                using (var str = assembly.GetManifestResourceStream(reportName))
                {
                    bufBlob = new byte[str.Length];
                    str.Read(bufBlob, 0, bufBlob.Length);
                }

                // Create report
                var report = new StiReport();

                // Load report template
                report.Load(bufBlob);
                report.ReportName = reportName;

                // The database is added as "Connection", using DatabaseHelper.ConnectionString,
                // before the report is compiled.
                StiSqlDatabase stiSqlDatabase = new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString);
                report.Dictionary.Databases.Add(stiSqlDatabase);

                #region تنظیمات فاکتور
                // Templates whose names contain FactorRasmi or Darayi skip all the layout changes
                // below.
                if (reportName.Contains("FactorRasmi") == false && reportName.Contains("Darayi") == false)
                {
                    // Discount and footer items are adjusted for sales and orders. The header is
                    // shown only for Sefaresh and hidden for every other factor type.
                    if (Factor is FactorForoosh || Factor is Sefaresh)
                    {
                        FactorForooshVisibleTakhfif(report);
                        FactorForooshVisibleFooterItems(report);
                    }
                    if (Factor is Sefaresh)
                        FactorHeaderVisiblility(report, Visibility.Visible);
                    else
                        FactorHeaderVisiblility(report, Visibility.Hidden);
                }
                #endregion

                // The report is compiled and rendered before its bytes are saved and written to
                // the cache file.
                report.Compile();
                report.Render();

                bufBlob = report.SaveToByteArray();
                File.WriteAllBytes(reportTempPath, bufBlob);
            }
            return bufBlob;
        }
    }
}
