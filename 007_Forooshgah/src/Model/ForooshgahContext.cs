/*
 * Exposes the program's entity sets as LINQ queries over SessionHandler.CurrentSession, so each
 * property read builds a fresh query against the innermost handler's session or the long-lived
 * default session. Some sets add filters, or eager fetches of TarafMoghabel for lists, while the
 * Disposable sets open a session of their own that the caller must dispose. The static User and
 * LoggedInSandooghdar hold the login state that the settings lookups read. DorehMaliJari combines
 * those settings with the active years to pick the current financial year, and
 * SodoorAvvalDorehAvailable checks that year for confirmed invoices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Forooshgah.UIModel;
using Mercury.Framework;
using NHibernate.Linq;

namespace Forooshgah
{
    /// <summary>The program's entity sets over the ambient session, its state, and its reports.</summary>
    public static partial class ForooshgahContext
    {
        /// <summary>
        /// CurrentSession is resolved on every call rather than once, so a query built inside a
        /// SessionHandler using block runs on that block's session, and one built outside any block
        /// runs on the default session.
        /// </summary>
        static IQueryable<T> Q<T>() => SessionHandler.CurrentSession.Query<T>();

        /// <summary>The logged-in user and cashier (set by the login).</summary>
        public static User User { get; set; }
        public static Karmand LoggedInSandooghdar { get; set; }

        public static IQueryable<Sanad> Sanad => Q<Sanad>();
        public static IQueryable<Asnad> Asnad => Q<Asnad>();
        public static IQueryable<FactorForoosh> FactorForoosh => Q<FactorForoosh>();
        /// <summary>
        /// Fetch joins TarafMoghabel into the same query; without it the non-lazy select mapping
        /// would load each invoice's party with a separate select while a list is filled.
        /// </summary>
        public static IQueryable<FactorForoosh> FactorForooshForList => Q<FactorForoosh>().Fetch(f => f.TarafMoghabel);
        public static IQueryable<FactorKharid> FactorKharid => Q<FactorKharid>();
        public static IQueryable<FactorKharid> FactorKharidForList => Q<FactorKharid>().Fetch(f => f.TarafMoghabel);
        public static IQueryable<BargashtAzForoosh> BargashtAzForoosh => Q<BargashtAzForoosh>();
        public static IQueryable<OdatKharid> OdatKharid => Q<OdatKharid>();
        public static IQueryable<OdatKharid> OdatKharidForList => Q<OdatKharid>().Fetch(f => f.TarafMoghabel);
        public static IQueryable<Sefaresh> Sefaresh => Q<Sefaresh>();
        public static IQueryable<Sefaresh> SefareshForList => Q<Sefaresh>().Fetch(f => f.TarafMoghabel);
        public static IQueryable<Sefaresh> SefareshWithoutTakhfifha => Q<Sefaresh>();
        public static IQueryable<SanadAnbar> SanadAnbar => Q<SanadAnbar>();
        public static IQueryable<SanadDaryaftPardakht> SanadDaryaftPardakht => Q<SanadDaryaftPardakht>();
        public static IQueryable<SanadMali> SanadMali => Q<SanadMali>();
        public static IQueryable<RadifSanadKala> RadifSanadKala => Q<RadifSanadKala>();
        public static IQueryable<Kala> Kala => Q<Kala>();
        public static IQueryable<GoroohKala> GoroohKala => Q<GoroohKala>();
        public static IQueryable<VahedKala> VahedKala => Q<VahedKala>();
        public static IQueryable<Anbar> Anbar => Q<Anbar>();
        public static IQueryable<MojoodiAnbar> MojoodijAnbar => Q<MojoodiAnbar>();
        public static IQueryable<RadifAnbarGardani> RadifAnbarGardani => Q<RadifAnbarGardani>();
        public static IQueryable<NoeSanadAnbar> NoeSanadAnbar => Q<NoeSanadAnbar>();
        public static IQueryable<VahedSenfi> VahedSenfi => Q<VahedSenfi>();
        /// <summary>The current unit: the user's branch with branches on, otherwise the first unit.</summary>
        public static VahedSenfi VahedSenfiJari => (Helper.ConfigHelper.GetShobeh() ? VahedSenfi.Where(v => v.ID == App.ShobehJari) : VahedSenfi).FirstOrDefault();
        public static IQueryable<DorehMali> DorehMali => Q<DorehMali>();
        public static IQueryable<DorehMali> DorehMaliFaal => Q<DorehMali>().Where(d => d.Faal);
        public static IQueryable<TarafHesab> TarafHesab => Q<TarafHesab>();
        public static IQueryable<TarafHesabBirooni> TarafHesabBirooni => Q<TarafHesabBirooni>();
        public static IQueryable<TarafHesabBirooni> TarafHesabBirooniGheyrMotefaregheh => Q<TarafHesabBirooni>().Where(t => !t.IsMotefaregheh);
        public static IQueryable<ShakhsHaghighi> ShakhsHaghighi => Q<ShakhsHaghighi>();
        public static IQueryable<ShakhsHoghooghi> ShakhsHoghooghi => Q<ShakhsHoghooghi>();
        /// <summary>
        /// A Karmand counts as a cashier only when it has a User, and the central cash box is left
        /// out.
        /// </summary>
        public static IQueryable<Karmand> SandooghdarHaBeJozSandooghMarkazi => Q<Karmand>().Where(k => k.User != null && !k.IsSandooghMarkazi);
        public static IQueryable<HesabBanki> HesabBanki => Q<HesabBanki>();
        public static IQueryable<HesabBanki> HesabBankiFaal => Q<HesabBanki>().Where(h => h.HesabFaalAst);
        public static IQueryable<Bank> Bank => Q<Bank>();
        public static IQueryable<Keshvar> Keshvar => Q<Keshvar>();
        public static IQueryable<Ostan> Ostan => Q<Ostan>();
        public static IQueryable<Shahr> Shahr => Q<Shahr>();
        public static IQueryable<Arz> Arz => Q<Arz>();
        public static IQueryable<KartKhan> KartKhan => Q<KartKhan>();
        public static IQueryable<SMERole> Role => Q<SMERole>();
        public static IQueryable<Permission> Permission => Q<Permission>();
        public static IQueryable<NoeForoosh> NoeForoosh => Q<NoeForoosh>();
        public static IQueryable<NoeDaryaftPardakht> NoeDaryaftPardakht => Q<NoeDaryaftPardakht>();
        public static IQueryable<DastehDaryaftPardakht> DastehDaryaftPardakht => Q<DastehDaryaftPardakht>();
        public static IQueryable<EdarehKolOmoorMaliati> EdarehKolOmoorMaliati => Q<EdarehKolOmoorMaliati>();
        /// <summary>Confirmed invoices of parties that still have a balance.</summary>
        public static IQueryable<Asnad> AsnadForTasvieh => Q<Asnad>().Where(a => a.State == EntityState.Confirmed && a.Mandeh > 0
            && (a.NoeSanad == Forooshgah.NoeSanad.Foroosh || a.NoeSanad == Forooshgah.NoeSanad.Kharid || a.NoeSanad == Forooshgah.NoeSanad.BargashtAzForoosh || a.NoeSanad == Forooshgah.NoeSanad.OdatKharid));
        /// <summary>
        /// Only receipts and payments tied to an invoice, that is, those whose FactorID column is
        /// set.
        /// </summary>
        public static IQueryable<AsnadDaryaftPardakht> AsnadDaryaftPardakhtForFactor => Q<AsnadDaryaftPardakht>().Where(a => a.FactorID != null);

        /// <summary>
        /// Each read opens a new session through DisposableQueryable, which the caller owns:
        /// dispose the result, for example in a using block, or that session stays open.
        /// </summary>
        public static DisposableQueryable<Kala> DisposableKala => new DisposableQueryable<Kala>();
        public static DisposableQueryable<TarafHesabBirooni> DisposableTarafHesabBirooni => new DisposableQueryable<TarafHesabBirooni>();
        public static DisposableQueryable<Asnad> DisposableAsnad => new DisposableQueryable<Asnad>();
        public static DisposableQueryable<AsnadAnbar> DisposableAsnadAnbar => new DisposableQueryable<AsnadAnbar>();
        public static DisposableQueryable<AsnadTax> DisposableAsnadTax => new DisposableQueryable<AsnadTax>();

        /// <summary>The logged-in user's settings.</summary>
        public static DorehMaliUserSettings DorehMaliUserSettings => UserSettings<DorehMaliUserSettings>();
        public static ShobehSetting ShobehUserSettings => UserSettings<ShobehSetting>();
        public static SanadSettings SanadSettings
        {
            // Without newSession the handler joins the ambient session and owns nothing, so
            // disposing it only restores the previous handler; flush and clear are both off.
            get { using (var sh = new SessionHandler()) return sh.Session.GetSettings<SanadSettings>(); }
        }

        static T UserSettings<T>() where T : Parameters, new()
        {
            // Settings belong to the logged-in cashier's user when there is a cashier, otherwise
            // to User.
            using (var sh = new SessionHandler()) return sh.Session.GetUserSettings<T>(LoggedInSandooghdar?.User ?? User);
        }

        /// <summary>The user's current financial year, else the first active one.</summary>
        public static DorehMali DorehMaliJari
        {
            get
            {
                // An id of 0 means no year has been chosen. In that case, or when Get finds no row
                // for the id and returns null, the first active year is used instead; for example,
                // a stored id 7 with no such row falls back to the first DorehMali with Faal set.
                var id = DorehMaliUserSettings.DorehMaliJari;
                return (id != 0 ? SessionHandler.CurrentSession.Get<DorehMali>(id) : null) ?? DorehMaliFaal.FirstOrDefault();
            }
        }

        /// <summary>
        /// False when there is no current year at all.
        /// </summary>
        public static bool DorehMaliJariIsDorehMaliFaal() => DorehMaliJari?.Faal ?? false;

        /// <summary>Opening documents can be issued while the current year has no confirmed invoice.</summary>
        public static bool SodoorAvvalDorehAvailable
        {
            get
            {
                var doreh = DorehMaliJari;
                // Any confirmed SanadKala of the current year blocks opening documents, except
                // warehouse documents (SanadAnbar). For example, one confirmed FactorKharid in the
                // year makes this false. With no current year the result is false.
                return doreh != null && !Q<SanadKala>().Any(s => s.DorehMali.ID == doreh.ID && s.State == EntityState.Confirmed && !(s is SanadAnbar));
            }
        }

        public static bool Rahandazi => SodoorAvvalDorehAvailable;

        /// <summary>
        /// Runs raw SQL on the given session, and AliasToBean fills a new T from each row by
        /// matching column aliases to T's property names.
        /// </summary>
        public static IEnumerable<T> FindBySql<T>(Session session, string sql) =>
            session.NHSession.CreateSQLQuery(sql).SetResultTransformer(NHibernate.Transform.Transformers.AliasToBean<T>()).List<T>();

        /// <summary>Detaches the entity from the session; a document's rows are loaded first, so they stay readable.</summary>
        public static void EvictEntity(object entity)
        {
            // Loads the document's rows while the entity is still attached; after Evict, the lazy
            // RadifhaSanad bag could no longer load from the session.
            if (entity is Sanad sanad) NHibernate.NHibernateUtil.Initialize(sanad.RadifhaSanad);
            SessionHandler.CurrentSession.Evict(entity);
        }

        /// <summary>
        /// Get returns null when no row has this id; otherwise it returns the session's instance if
        /// one is loaded, else the stored subtype.
        /// </summary>
        public static SanadKala SanadKalaWithIDWithoutTarafMoghabelAndFetch(int id) => SessionHandler.CurrentSession.Get<SanadKala>(id);

        /// <summary>
        /// The id list becomes an IN condition in a single query, and the documents come back in
        /// whatever order the database returns them.
        /// </summary>
        public static List<SanadDaryaftPardakht> SanadDaryaftPardakhtBase(List<int> ids) => Q<SanadDaryaftPardakht>().Where(s => ids.Contains(s.ID)).ToList();
    }
}
