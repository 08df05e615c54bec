/*
 * Report row classes, and the ForooshgahContext methods that fill them. Nearly every report starts
 * from Confirmed, which loads a period's confirmed documents of one branch into memory. It then
 * groups and sums them with LINQ to Objects, reading rows and counterparts through lazy loading.
 * The party ledger Moroor feeds both its detail lists and, through Kholaseh, the per-party
 * summaries. Amounts follow the sign of MablaghBedehkar: positive is a debit, negative a credit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mercury.Framework;
using NHibernate.Linq;

namespace Forooshgah
{
    /// <summary>Store profit and loss over a period.</summary>
    public class SoodZyan
    {
        /// <summary>
        /// Every field is filled by SoodZyanFunction; sales figures there are net of sale returns
        /// wherever both sides are summed.
        /// </summary>
        public decimal NakhalesForoosh { get; set; }
        public decimal KhalesForoosh { get; set; }
        public decimal BahayeTamamShodehKalayeForooshRafte { get; set; }
        public decimal SoodNakhales { get; set; }
        public decimal HazinehAmiliati { get; set; }
        public decimal SoodAmaliate { get; set; }
        public decimal MaliatForoosh { get; set; }
        public decimal AvarezForoosh { get; set; }
        public decimal SoodKhales { get; set; }
    }

    /// <summary>
    /// MandehEtebar is MizanEtebar minus EtebariTasviehNashodeh, so it goes negative when the
    /// unsettled debt exceeds the limit.
    /// </summary>
    public class MoshtarianEtebari
    {
        public int TarafHesabID { get; set; }
        public int Code { get; set; }
        public string Nam { get; set; }
        public string NamKhanevadegi { get; set; }
        public decimal EtebariTasviehNashodeh { get; set; }
        public decimal MizanEtebar { get; set; }
        public decimal MandehEtebar { get; set; }
    }

    /// <summary>
    /// Filled by PoorsantReport, whose sums are cast to int, dropping any fractions.
    /// </summary>
    public class Poorsant
    {
        public string Nam { get; set; }
        public string NamKhanevadegi { get; set; }
        public int Meghdar { get; set; }
        public int JamForoosh { get; set; }
        public int JamKharid { get; set; }
        public int DarsadPoorsant { get; set; }
    }

    /// <summary>
    /// Filled by TasviehBeTafkikKala. Each invoice row lands in exactly one of the four
    /// Meghdar/Mablagh pairs, so those pairs add up to JamMeghdar and JamKol.
    /// </summary>
    public class TasviehBeTafkikKala
    {
        public string Code { get; set; }
        public string Onvan { get; set; }
        public decimal JamMeghdar { get; set; }
        public decimal JamKol { get; set; }
        public decimal MeghdarTasviehNaghdi { get; set; }
        public decimal MablaghTasviehNaghdi { get; set; }
        public decimal MeghdarTasviehKartKhan { get; set; }
        public decimal MablaghTasviehKartkhan { get; set; }
        public decimal MeghdarTasviehEtebari { get; set; }
        public decimal MablaghTasviehEtebari { get; set; }
        public decimal MeghdarBedehiEtebari { get; set; }
        public decimal MablaghBedehiEtebari { get; set; }
    }

    /// <summary>
    /// Filled by ListTasviehFactorTarafHesab; JamBedehiEtebari and JamBedehiNesiyeh split the
    /// unpaid balance by the invoice's IsEtebari flag.
    /// </summary>
    public class ListTasviehFactorTarafHesab
    {
        public int TarafHesabID { get; set; }
        public string Code { get; set; }
        public string Nam { get; set; }
        public string NamKhanevadegi { get; set; }
        public decimal Sarjam { get; set; }
        public decimal JamNaghdi { get; set; }
        public decimal JamKartkhan { get; set; }
        public decimal JamBedehiEtebari { get; set; }
        public decimal JamBedehiNesiyeh { get; set; }
    }

    /// <summary>
    /// Filled by TasviehFactorTarafHesabDetail: one row per sale invoice, with amounts read from
    /// the invoice as stored.
    /// </summary>
    public class TasviehFactorTarafHesabDetail
    {
        public int TarafHesabID { get; set; }
        public int SanadID { get; set; }
        public int ShomarehSanad { get; set; }
        public string TarikhShamsi { get; set; }
        public decimal SarJam { get; set; }
        public decimal MablaghTasvieh { get; set; }
        public decimal Mandeh { get; set; }
    }

    /// <summary>One document in a party's ledger.</summary>
    public class MoroorGardeshMaliTarafHesab
    {
        public int TarafHesabID { get; set; }
        public int SanadID { get; set; }
        public int ShomarehSanad { get; set; }
        public string TarikhShamsi { get; set; }
        public string OnvanNoeSanad { get; set; }
        /// <summary>
        /// Moroor sets this to true for receipt and payment documents and false otherwise, never
        /// null.
        /// </summary>
        public bool? IsDaryaftPardakht { get; set; }
        public decimal Bedehkar { get; set; }
        public decimal Bestankar { get; set; }
        /// <summary>
        /// Balance after this document, counting every earlier confirmed document of the party,
        /// including those before the period.
        /// </summary>
        public decimal MandehTajamoei { get; set; }
    }

    /// <summary>
    /// Built by Kholaseh from one party's Moroor rows.
    /// </summary>
    public class KholasehMoroorGardeshMaliTarafHesab
    {
        public int TarafHesabID { get; set; }
        public string OnvanTarafHesab { get; set; }
        public decimal JamBedehkar { get; set; }
        public decimal JamBestankar { get; set; }
        public decimal MandehTajamoeiPayanDoreh { get; set; }
    }

    /// <summary>
    /// Filled for one document by RadifSanadKalaDarMoroorGardeshMaliTarafHesab; BahayeKol is the
    /// row total after additions and deductions.
    /// </summary>
    public class RadifSanadKalaDarMoroorGardeshMaliTarafHesab
    {
        public string OnvanKala { get; set; }
        public decimal Meghdar { get; set; }
        public decimal BahayeVahed { get; set; }
        public decimal Takhfif { get; set; }
        public decimal BahayeKol { get; set; }
    }

    /// <summary>
    /// Filled by AsnadAnbarReport. A null NoeSanadAnbar, or one with ID -1, means all kinds, and
    /// the name filter is a case-sensitive substring match on the good's title, done in memory.
    /// </summary>
    public class AsnadAnbarReport
    {
        public int ShomarehSanad { get; set; }
        public string TarikhShamsi { get; set; }
        public string CodeKala { get; set; }
        public string OnvanKala { get; set; }
        public decimal Meghdar { get; set; }
    }

    /// <summary>
    /// Filled by KholasehAsnadAnbarGardani, which groups every stocktaking row by round.
    /// TarikhShamsi is the earliest row's date, TedadTurn is the highest turn, and TedadRadifha is
    /// the total rows divided by that turn. Example: 60 rows with highest turn 3 give 20 goods.
    /// </summary>
    public class KholasehAsnadAnbarGardani
    {
        public int Doreh { get; set; }
        public string TarikhShamsi { get; set; }
        public int TedadRadifha { get; set; }
        public int TedadTurn { get; set; }
    }

    /// <summary>
    /// Filled by SanadHa, which, unlike Confirmed, applies no date bounds; any branch id of 0 or
    /// less means all branches.
    /// </summary>
    public class SanadHa
    {
        public int SanadID { get; set; }
        public int ShomarehSanad { get; set; }
        public string TarikhShamsi { get; set; }
        public string OnvanNoeSanad { get; set; }
        public decimal SarJam { get; set; }
        public decimal Mandeh { get; set; }
    }

    /// <summary>A row of the SQL Server function SoodBeTafkikFactorFunction (profit per sale invoice).</summary>
    public class SoodBeTafkikFactor
    {
        public int SanadID { get; set; }
        public int ShomarehSanad { get; set; }
        public string TarikhShamsi { get; set; }
        public decimal SarJam { get; set; }
        public decimal BahayeTamamShodeh { get; set; }
        public decimal Sood { get; set; }
    }

    /// <summary>A bank account's turnover summary row (its grid shows no detail template).</summary>
    public class KholasehMoroorGardeshMaliHesabBanki { }

    public static partial class ForooshgahContext
    {
        /// <summary>Confirmed documents dated in [from, to] (whole days), of the branch (0 or -1: all).</summary>
        static List<T> Confirmed<T>(DateTime? from, DateTime to, int shobehId) where T : Sanad
        {
            // The end bound is the exclusive midnight after to. Example: a to of 10 March at 14:00
            // still covers all of 10 March, because the time of day is dropped.
            var end = to.Date.AddDays(1);
            var q = Q<T>().Where(s => s.State == EntityState.Confirmed && s.Tarikh < end);
            // With from null there is no lower bound; Moroor relies on this to load everything
            // before a period.
            if (from != null) { var start = from.Value.Date; q = q.Where(s => s.Tarikh >= start); }
            // Any id of 0 or less leaves the branch unfiltered.
            if (shobehId > 0) q = q.Where(s => s.Shobeh.ID == shobehId);
            // ToList runs the query here, so callers filter in memory, and touching Radifha or
            // TarafMoghabel afterwards may load each on demand.
            return q.ToList();
        }

        /// <summary>
        /// A null party gives an empty title; Trim drops the separating space when either part is
        /// empty.
        /// </summary>
        static string Onvan(TarafHesab t) => t == null ? "" : (t.Nam + " " + t.NamKhanevadegi).Trim();

        /// <summary>
        /// Sales less returns and discounts, the cost of the goods sold (their cost at confirmation),
        /// expenses (payments of kind Hazine), taxes and levies of the period: one row.
        /// </summary>
        public static List<SoodZyan> SoodZyanFunction(DateTime from, DateTime to, int shobehId)
        {
            // One load of all confirmed goods documents; sales and sale returns are then separated
            // by type in memory.
            var asnad = Confirmed<SanadKala>(from, to, shobehId);
            var foroosh = asnad.OfType<FactorForoosh>().ToList();
            var bargasht = asnad.OfType<BargashtAzForoosh>().ToList();
            // Tax, levy and cost of goods sold are net of returns: each is the sales sum minus the
            // same sum over the BargashtAzForoosh documents.
            var r = new SoodZyan
            {
                NakhalesForoosh = foroosh.Sum(f => f.JamGhablAzKasrVaEzafeh),
                MaliatForoosh = foroosh.Sum(f => f.JamMaliat) - bargasht.Sum(f => f.JamMaliat),
                AvarezForoosh = foroosh.Sum(f => f.JamAvarez) - bargasht.Sum(f => f.JamAvarez),
                BahayeTamamShodehKalayeForooshRafte = foroosh.Sum(f => f.Radifha.Sum(x => x.BahayeTamamShodeh)) - bargasht.Sum(f => f.Radifha.Sum(x => x.BahayeTamamShodeh)),
                HazinehAmiliati = Confirmed<SanadDaryaftPardakht>(from, to, shobehId).Where(s => s.NoeSanad == Forooshgah.NoeSanad.Hazine).Sum(s => s.SarJam)
            };
            // Example: gross sales 1000 with discount 50 and change 0, plus one return of 200
            // gross with discount 10, give KhalesForoosh = 1000 - 50 - (200 - 10) = 760.
            r.KhalesForoosh = r.NakhalesForoosh - foroosh.Sum(f => f.MablaghTakhfif + f.KhordehPool) - bargasht.Sum(f => f.JamGhablAzKasrVaEzafeh - f.MablaghTakhfif);
            // Continuing the example: a cost of goods sold of 500 gives SoodNakhales 260, and
            // expenses of 60 then leave SoodAmaliate at 200.
            r.SoodNakhales = r.KhalesForoosh - r.BahayeTamamShodehKalayeForooshRafte;
            r.SoodAmaliate = r.SoodNakhales - r.HazinehAmiliati;
            r.SoodKhales = r.SoodAmaliate;
            // Always a single row.
            return new List<SoodZyan> { r };
        }

        /// <summary>Customers with credit (a limit or unsettled credit invoices in the period), of one party or all (-1).</summary>
        public static IEnumerable<MoshtarianEtebari> MoshtarianEtebari(DateTime from, DateTime to, int tarafHesabId, int shobehId)
        {
            // Credit invoices that have a counterpart and a positive debit. The sequence stays
            // deferred over the loaded list, so it is filtered again for each party below.
            var factors = Confirmed<SanadKala>(from, to, shobehId).Where(f => f.IsEtebari && f.TarafMoghabel != null && f.MablaghBedehkar > 0
                                                                             && (tarafHesabId == -1 || f.TarafMoghabel.ID == tarafHesabId));
            // Parties come from two sources: those with a credit limit, and those with a
            // qualifying invoice in the period even when they have no limit.
            var parties = Q<TarafHesab>().Where(t => t.MizanEtebar > 0 && (tarafHesabId == -1 || t.ID == tarafHesabId)).ToList()
                .Union(factors.Select(f => f.TarafMoghabel)).Distinct();
            // A party with only a limit gets a debt of 0, so its MandehEtebar is its full limit.
            // Example: limit 5000 and unsettled 1200 give 3800.
            return parties.Select(t =>
            {
                // Sums the remaining balance of each of the party's credit invoices in the period.
                var bedehi = factors.Where(f => f.TarafMoghabel.ID == t.ID).Sum(f => f.Mandeh);
                return new MoshtarianEtebari
                {
                    TarafHesabID = t.ID, Code = t.Code, Nam = t.Nam, NamKhanevadegi = t.NamKhanevadegi,
                    EtebariTasviehNashodeh = bedehi, MizanEtebar = t.MizanEtebar, MandehEtebar = t.MizanEtebar - bedehi
                };
            }).OrderBy(m => m.Nam).ToList();
        }

        /// <summary>Each document of the period that moves a party's balance, with the running balance.</summary>
        static IEnumerable<MoroorGardeshMaliTarafHesab> Moroor(DateTime from, DateTime to, int tarafHesabId, int shobehId)
        {
            // Everything confirmed up to the day before from, with no lower bound, supplies each
            // party's opening balance.
            var before = Confirmed<Sanad>(null, from.Date.AddDays(-1), shobehId);
            // Documents with a zero MablaghBedehkar move no balance and are dropped; -1 keeps
            // every party. Only parties with at least one document in the period get rows, so a
            // party with just an opening balance is absent.
            foreach (var g in Confirmed<Sanad>(from, to, shobehId).Where(s => s.TarafMoghabel != null && s.MablaghBedehkar != 0
                                                                            && (tarafHesabId == -1 || s.TarafMoghabel.ID == tarafHesabId))
                         .GroupBy(s => s.TarafMoghabel.ID))
            {
                // The opening balance is the sum of the party's earlier signed amounts; ?. skips
                // earlier documents that have no counterpart.
                var mandeh = before.Where(s => s.TarafMoghabel?.ID == g.Key).Sum(s => s.MablaghBedehkar);
                // Ordering by date and then ID keeps same-day documents in a fixed order, so the
                // running balance comes out the same on every run.
                foreach (var s in g.OrderBy(s => s.Tarikh).ThenBy(s => s.ID))
                {
                    // Example: an opening balance of 100, then a sale of +300 and a receipt of
                    // -250, give running balances 400 and 150. The receipt shows Bestankar 250 and
                    // Bedehkar 0.
                    mandeh += s.MablaghBedehkar;
                    // A lazy iterator: nothing runs until it is enumerated, and each enumeration
                    // reloads the documents.
                    yield return new MoroorGardeshMaliTarafHesab
                    {
                        TarafHesabID = g.Key, SanadID = s.ID, ShomarehSanad = s.ShomarehSanad, TarikhShamsi = s.TarikhShamsi,
                        OnvanNoeSanad = s.OnvanNoeSanad, IsDaryaftPardakht = s is SanadDaryaftPardakht,
                        Bedehkar = Math.Max(s.MablaghBedehkar, 0), Bestankar = Math.Max(-s.MablaghBedehkar, 0), MandehTajamoei = mandeh
                    };
                }
            }
        }

        /// <summary>
        /// -1 selects every party; ToList runs the iterator once.
        /// </summary>
        public static IList<MoroorGardeshMaliTarafHesab> MoroorGardeshMaliTarafHesab(DateTime from, DateTime to, int shobehId) => Moroor(from, to, -1, shobehId).ToList();

        public static IList<MoroorGardeshMaliTarafHesab> MoroorGardeshMaliTarafHesabEntekhabShodeh(DateTime from, DateTime to, int tarafHesabId, int shobehId) => Moroor(from, to, tarafHesabId, shobehId).ToList();

        /// <summary>Per party: debits and credits of the period and the balance at its end.</summary>
        public static List<KholasehMoroorGardeshMaliTarafHesab> KholasehMoroorGardeshMaliTarafHesab(DateTime from, DateTime to, int shobehId) =>
            Moroor(from, to, -1, shobehId).GroupBy(m => m.TarafHesabID).Select(g => Kholaseh(g.Key, g.ToList())).ToList();

        /// <summary>The party's summary; null when it has no document in the period.</summary>
        public static KholasehMoroorGardeshMaliTarafHesab KholasehMoroorGardeshMaliTarafHesabEntekhabShodeh(DateTime from, DateTime to, int tarafHesabId, int shobehId)
        {
            // No rows means no document in the period; returning null there also keeps Kholaseh
            // from calling Last on an empty list.
            var rows = Moroor(from, to, tarafHesabId, shobehId).ToList();
            return rows.Count == 0 ? null : Kholaseh(tarafHesabId, rows);
        }

        /// <summary>
        /// rows must be non-empty and in Moroor's order, since the closing balance is the last
        /// row's running balance. The party title is read by id through the current session.
        /// </summary>
        static KholasehMoroorGardeshMaliTarafHesab Kholaseh(int tarafHesabId, List<MoroorGardeshMaliTarafHesab> rows) => new KholasehMoroorGardeshMaliTarafHesab
        {
            TarafHesabID = tarafHesabId,
            OnvanTarafHesab = Onvan(SessionHandler.CurrentSession.Get<TarafHesab>(tarafHesabId)),
            JamBedehkar = rows.Sum(r => r.Bedehkar),
            JamBestankar = rows.Sum(r => r.Bestankar),
            MandehTajamoeiPayanDoreh = rows.Last().MandehTajamoei
        };

        /// <summary>
        /// Only goods documents carry item rows; any document that is not a SanadKala yields an
        /// empty sequence rather than null.
        /// </summary>
        public static IEnumerable<RadifSanadKalaDarMoroorGardeshMaliTarafHesab> RadifSanadKalaDarMoroorGardeshMaliTarafHesab(int sanadId) =>
            (SessionHandler.CurrentSession.Get<Sanad>(sanadId) as SanadKala)?.Radifha.Select(r => new RadifSanadKalaDarMoroorGardeshMaliTarafHesab
            {
                OnvanKala = r.Kala?.Onvan, Meghdar = r.Meghdar, BahayeVahed = r.BahayeVahed, Takhfif = r.Takhfif, BahayeKol = r.BahayeKolBaEzafatVaKosoor
            }) ?? Enumerable.Empty<RadifSanadKalaDarMoroorGardeshMaliTarafHesab>();

        /// <summary>Sales of the period per seller (the cashier of the invoice).</summary>
        public static IEnumerable<Poorsant> PoorsantReport(DateTime from, DateTime to, int shobehId) =>
            Confirmed<SanadKala>(from, to, shobehId).Where(s => s is FactorForoosh && s.Sandooghdar != null).GroupBy(s => s.Sandooghdar.ID).Select(g => new Poorsant
            {
                Nam = g.First().Sandooghdar.Nam, NamKhanevadegi = g.First().Sandooghdar.NamKhanevadegi,
                Meghdar = (int)g.Sum(s => s.Radifha.Sum(r => r.Meghdar)), JamForoosh = (int)g.Sum(s => s.SarJam), JamKharid = (int)g.Sum(s => s.Radifha.Sum(r => r.BahayeTamamShodeh))
            }).ToList();

        /// <summary>Per good: the amounts sold in the period, split by how their invoices were settled.</summary>
        public static IEnumerable<TasviehBeTafkikKala> TasviehBeTafkikKala(DateTime from, DateTime to, int kalaId, int shobehId)
        {
            // Flattens to one element per invoice row, paired with its invoice; rows with no good
            // are skipped, and -1 keeps all goods.
            var rows = Confirmed<FactorForoosh>(from, to, shobehId).SelectMany(f => f.Radifha.Select(r => new { f, r })).Where(x => x.r.Kala != null && (kalaId == -1 || x.r.Kala.ID == kalaId));
            // Groups by good ID; the code and title come from the first row of each group.
            return rows.GroupBy(x => x.r.Kala.ID).Select(g =>
            {
                var t = new TasviehBeTafkikKala { Code = g.First().r.Kala.Code.ToString(), Onvan = g.First().r.Kala.Onvan };
                // The order of the tests picks the bucket. An unpaid credit invoice counts as
                // debt, a paid credit invoice as credit settlement, a non-credit invoice with any
                // card payment goes wholly to card, and the rest count as cash.
                foreach (var x in g)
                {
                    t.JamMeghdar += x.r.Meghdar;
                    t.JamKol += x.r.BahayeKolBaEzafatVaKosoor;
                    // Example: a credit invoice with Mandeh 40 puts all its rows under debt,
                    // however much of it was already paid.
                    if (x.f.IsEtebari && x.f.Mandeh > 0) { t.MeghdarBedehiEtebari += x.r.Meghdar; t.MablaghBedehiEtebari += x.r.BahayeKolBaEzafatVaKosoor; }
                    else if (x.f.IsEtebari) { t.MeghdarTasviehEtebari += x.r.Meghdar; t.MablaghTasviehEtebari += x.r.BahayeKolBaEzafatVaKosoor; }
                    else if (Payments(x.f).Any(p => p.MablaghKart > 0)) { t.MeghdarTasviehKartKhan += x.r.Meghdar; t.MablaghTasviehKartkhan += x.r.BahayeKolBaEzafatVaKosoor; }
                    else { t.MeghdarTasviehNaghdi += x.r.Meghdar; t.MablaghTasviehNaghdi += x.r.BahayeKolBaEzafatVaKosoor; }
                }
                return t;
            }).ToList();
        }

        /// <summary>
        /// Queries the store on each call and keeps only confirmed payments linked to the invoice,
        /// whatever their own date.
        /// </summary>
        static List<SanadDaryaftPardakht> Payments(SanadKala f) =>
            Q<SanadDaryaftPardakht>().Where(p => p.Factor.ID == f.ID && p.State == EntityState.Confirmed).ToList();

        /// <summary>Per party: its sale invoices of the period and how they were settled.</summary>
        public static IList<ListTasviehFactorTarafHesab> ListTasviehFactorTarafHesab(DateTime from, DateTime to, int tarafHesabId, int shobehId) =>
            Confirmed<FactorForoosh>(from, to, shobehId).Where(f => f.TarafMoghabel != null && (tarafHesabId == -1 || f.TarafMoghabel.ID == tarafHesabId))
                .GroupBy(f => f.TarafMoghabel.ID).Select(g =>
                {
                    // The party is taken from the group's first invoice; every invoice in the
                    // group shares its ID.
                    var t = g.First().TarafMoghabel;
                    // Collects every confirmed payment of each of the party's invoices; only their
                    // cash and card amounts are summed below.
                    var payments = g.SelectMany(Payments).ToList();
                    // Unpaid balances are split by the credit flag: credit invoices go to
                    // JamBedehiEtebari, the others to JamBedehiNesiyeh.
                    return new ListTasviehFactorTarafHesab
                    {
                        TarafHesabID = t.ID, Code = t.Code.ToString(), Nam = t.Nam, NamKhanevadegi = t.NamKhanevadegi, Sarjam = g.Sum(f => f.SarJam),
                        JamNaghdi = payments.Sum(p => p.MablaghNaghd), JamKartkhan = payments.Sum(p => p.MablaghKart),
                        JamBedehiEtebari = g.Where(f => f.IsEtebari).Sum(f => f.Mandeh), JamBedehiNesiyeh = g.Where(f => !f.IsEtebari).Sum(f => f.Mandeh)
                    };
                }).ToList();

        /// <summary>
        /// Uses the same period, branch and party filters as ListTasviehFactorTarafHesab, but
        /// returns one row per invoice instead of one per party.
        /// </summary>
        public static IList<TasviehFactorTarafHesabDetail> TasviehFactorTarafHesabDetail(DateTime from, DateTime to, int tarafHesabId, int shobehId) =>
            Confirmed<FactorForoosh>(from, to, shobehId).Where(f => f.TarafMoghabel != null && (tarafHesabId == -1 || f.TarafMoghabel.ID == tarafHesabId))
                .Select(f => new TasviehFactorTarafHesabDetail
                {
                    TarafHesabID = f.TarafMoghabel.ID, SanadID = f.ID, ShomarehSanad = f.ShomarehSanad, TarikhShamsi = f.TarikhShamsi,
                    SarJam = f.SarJam, MablaghTasvieh = f.MablaghTasvieh, Mandeh = f.Mandeh
                }).ToList();

        /// <summary>Rows of the period's warehouse documents of a kind (ID -1: all), warehouse (-1: all) and good name.</summary>
        public static List<AsnadAnbarReport> AsnadAnbarReport(DateTime from, DateTime to, NoeSanadAnbar noeSanadAnbar, int anbarId, string kalaName, int shobehId) =>
            Confirmed<SanadAnbar>(from, to, shobehId).Where(s => (noeSanadAnbar == null || noeSanadAnbar.ID == -1 || s.NoeSanadAnbar?.ID == noeSanadAnbar.ID) && (anbarId == -1 || s.Anbar?.ID == anbarId))
                .SelectMany(s => s.Radifha.Where(r => string.IsNullOrEmpty(kalaName) || (r.Kala?.Onvan ?? "").Contains(kalaName)).Select(r => new AsnadAnbarReport
                {
                    ShomarehSanad = s.ShomarehSanad, TarikhShamsi = s.TarikhShamsi, CodeKala = r.Kala?.Code.ToString(), OnvanKala = r.Kala?.Onvan, Meghdar = r.Meghdar
                })).ToList();

        /// <summary>The stocktaking rounds, newest first: the day the round began, its goods and its turns (each turn holds a row per good).</summary>
        public static IEnumerable<KholasehAsnadAnbarGardani> KholasehAsnadAnbarGardani =>
            Q<RadifAnbarGardani>().GroupBy(r => r.Doreh).Select(g => new { Doreh = g.Key, Tarikh = g.Min(r => r.Tarikh), Tedad = g.Count(), Turn = g.Max(r => r.Turn) })
                .ToList().OrderByDescending(g => g.Doreh).Select(g => new KholasehAsnadAnbarGardani
                {
                    Doreh = g.Doreh, TarikhShamsi = Helper.PersianDateUtil.GetPersianDate(g.Tarikh), TedadRadifha = g.Tedad / g.Turn, TedadTurn = g.Turn
                });

        /// <summary>A party's confirmed documents of a branch (-1: all).</summary>
        public static List<SanadHa> SanadHa(int tarafHesabId, int shobehId) =>
            Q<Sanad>().Where(s => s.TarafMoghabel.ID == tarafHesabId && s.State == EntityState.Confirmed && (shobehId <= 0 || s.Shobeh.ID == shobehId)).ToList()
                .Select(s => new SanadHa { SanadID = s.ID, ShomarehSanad = s.ShomarehSanad, TarikhShamsi = s.TarikhShamsi, OnvanNoeSanad = s.OnvanNoeSanad, SarJam = s.SarJam, Mandeh = s.Mandeh }).ToList();
    }
}
