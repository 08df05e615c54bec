/*
 * Models the store's stored documents. Sanad gives every document a date, a per-kind number, a
 * financial period, confirmation and cancellation. SanadKala adds goods rows, totals, warehouse
 * stock moves and the counterparty's balance. Rows persist in the single RadifhaSanad list, and
 * SanadKala edits a cached typed Radifha view that BeforeStore copies back through Sync, so row
 * edits reach storage only when the document is stored. Confirmation runs Sanad.OnConfirm (number,
 * date, period, branch) and then SanadKala.OnConfirm (totals, stock by Zarib, settlement, balance
 * by ZaribHesab). Ebtal reverses the stock and balance moves, and the concrete kinds differ mainly
 * in those two signs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commons.Reactive;
using Mercury.Framework;
using NHibernate.Linq;

namespace Forooshgah
{
    /// <summary>
    /// A stored document. Its rows are kept in RadifhaSanad; each kind shows them as a typed
    /// Radifha list, copied back before the document is stored.
    /// </summary>
    public abstract class Sanad : EntityObject
    {
        /// <summary>
        /// Backing field for Tarikh, so that every assignment of the date also passes through the
        /// setter that refreshes TarikhShamsi.
        /// </summary>
        DateTime? _tarikh;

        public NoeSanad? NoeSanad { get; set; }
        public int ShomarehSanad { get; set; }
        [Transient] public int Shomareh => ShomarehSanad;
        public DateTime? Tarikh
        {
            get => _tarikh;
            // Keeps TarikhShamsi in step with the date, and a null date clears it. Assigning
            // TarikhShamsi directly does not change Tarikh.
            set { _tarikh = value; TarikhShamsi = value == null ? null : Shamsi(value.Value); }
        }
        public string TarikhShamsi { get; set; }
        public string OnvanNoeSanad { get; set; }
        public DateTime? TarikhEbtal { get; set; }
        public TarafHesab TarafMoghabel { get; set; }
        public TarafHesab TarafAval { get; set; }
        /// <summary>The party the document charges: its counterparty.</summary>
        [Transient] public TarafHesab TarafBedehkar => TarafMoghabel;
        public Karmand Sandooghdar { get; set; }
        public DorehMali DorehMali { get; set; }
        public VahedSenfi Shobeh { get; set; }
        /// <summary>
        /// Null when no branch is set, so callers need not test Shobeh first.
        /// </summary>
        [Transient] public int? ShobehID => Shobeh?.ID;
        public string Tozihat { get; set; }
        public bool IsEtebari { get; set; }
        public bool? IsClosed { get; set; }
        public VazeyatTasvieh? VazeyatTasvieh { get; set; }
        public decimal SarJam { get; set; }
        public decimal Mandeh { get; set; }

        public string TaxId { get; set; }
        public string TaxStatus { get; set; }
        public bool? TaxSendStatus { get; set; }
        public string TaxErrorMessage { get; set; }
        public string TaxReferenceNumber { get; set; }
        public string TaxCancelId { get; set; }
        public string TaxCancelStatus { get; set; }
        public bool? TaxCancelSendStatus { get; set; }
        public string TaxCancelErrorMessage { get; set; }
        public string TaxCancelReferenceNumber { get; set; }

        /// <summary>
        /// The one persisted row list, holding rows of every subtype. Typed views are built from
        /// it, and changes made to those views come back only through Sync.
        /// </summary>
        public IList<RadifSanad> RadifhaSanad { get; set; } = new List<RadifSanad>();

        /// <summary>
        /// Filters on every call, so it shows RadifhaSanad as it stands now, without rows still
        /// sitting only in an unsynced typed list.
        /// </summary>
        public IEnumerable<T> GetRadifha<T>() where T : RadifSanad => RadifhaSanad.OfType<T>();

        /// <summary>
        /// Builds the typed list once and caches it in the caller's field. A null field triggers
        /// the build, and later direct changes to RadifhaSanad are not seen until that field is
        /// reset.
        /// </summary>
        protected EList<T> Radifs<T>(ref EList<T> list) where T : RadifSanad =>
            list ?? (list = new EList<T>(RadifhaSanad.OfType<T>()));

        /// <summary>
        /// Makes RadifhaSanad match the typed list. A null list means the view was never built, so
        /// the stored rows stay as they are.
        /// </summary>
        protected void Sync<T>(EList<T> list) where T : RadifSanad
        {
            if (list == null) return;
            // Iterates over a copy so rows can be removed while looping. A row of another type
            // becomes null through "as T" and is not found in the list, so it is removed as well.
            foreach (var r in RadifhaSanad.ToList())
                if (!list.Contains(r as T)) RadifhaSanad.Remove(r);
            foreach (var r in list)
            {
                // Every kept or new row is pointed back at this document before it is added;
                // Contains stops a row from being added twice.
                r.Sanad = this;
                if (!RadifhaSanad.Contains(r)) RadifhaSanad.Add(r);
            }
        }

        public static string Shamsi(DateTime d) => Forooshgah.Helper.PersianDateUtil.GetPersianDate(d);

        protected override void BeforeStore()
        {
            // Fills the date and the financial period on every store, not only on confirmation, so
            // suspended documents get them too.
            if (Tarikh == null) Tarikh = DateTime.Now;
            if (DorehMali == null) DorehMali = ForooshgahContext.DorehMaliJari;
            // Recomputed on each store from the current state. For example, a canceled Foroosh
            // document stores the cancel prefix followed by the kind's text, while a null NoeSanad
            // leaves only the prefix or an empty string.
            OnvanNoeSanad = (State == EntityState.Canceled ? "ابطال " : "") + NoeSanad;
        }

        /// <summary>Numbers, dates and files the document under the current financial year, branch and cashier.</summary>
        protected override void OnConfirm()
        {
            Tarikh = Tarikh ?? DateTime.Now;
            // The cashier, period and branch are filled only when empty, so values the caller set
            // before confirming are kept.
            if (Sandooghdar == null) Sandooghdar = ForooshgahContext.LoggedInSandooghdar;
            if (DorehMali == null) DorehMali = ForooshgahContext.DorehMaliJari;
            var shobeh = ForooshgahContext.ShobehUserSettings.ShobehJari;
            // A ShobehJari of 0 or less means no current branch, and Shobeh then stays null.
            if (Shobeh == null && shobeh > 0) Shobeh = SessionHandler.CurrentSession.Get<VahedSenfi>(shobeh);
            // A number is given only once; reconfirming a document that already has one keeps it.
            if (ShomarehSanad == 0)
            {
                var kind = NoeSanad;
                // A document without a period has dorehId 0, and its number is then counted across
                // all periods of that kind.
                var dorehId = DorehMali?.ID ?? 0;
                // The next number is the highest number of the same kind in the same period,
                // excluding this document, plus one. With 5 and 7 stored, the new one gets 8; with
                // none stored, the null max becomes 0 and the result is 1.
                ShomarehSanad = (SessionHandler.CurrentSession.Query<Sanad>()
                    .Where(s => s.NoeSanad == kind && s.ID != ID && (dorehId == 0 || s.DorehMali.ID == dorehId))
                    .Max(s => (int?)s.ShomarehSanad) ?? 0) + 1;
            }
            IsClosed = true;
            // The tax send flag defaults to false only when unset, so an existing true or false
            // value is not overwritten.
            TaxSendStatus = TaxSendStatus ?? false;
        }

        /// <summary>What the document adds to its party's balance (positive: the party owes more).</summary>
        [Transient] public virtual decimal MablaghBedehkar => 0;

        /// <summary>
        /// Empty means nothing blocks cancellation. EbtalAvailable sets this value, and overrides
        /// may add to it.
        /// </summary>
        [Transient] public string EbtalErrors { get; protected set; } = "";
        [Transient] public string EbtalWarnings { get; protected set; } = "";

        /// <summary>Fills EbtalErrors/EbtalWarnings; gives whether the document can be cancelled.</summary>
        public virtual bool EbtalAvailable()
        {
            // Only a document in the Confirmed state may be cancelled; any other state yields the
            // error text.
            EbtalErrors = State == EntityState.Confirmed ? "" : "فقط سند ثبت شده قابل ابطال است";
            EbtalWarnings = "";
            // Only errors decide the result; warnings are for display.
            return EbtalErrors.Length == 0;
        }

        /// <summary>Cancels a confirmed document, undoing what its confirmation moved.</summary>
        public virtual void Ebtal()
        {
            // The check runs again here, so calling Ebtal directly on a document that cannot be
            // cancelled throws with the error text and changes nothing.
            if (!EbtalAvailable()) throw new ApplicationException(EbtalErrors);
            // The reversal, the cancel date, the state change and the store run inside one
            // UnitOfWork.Run call.
            UnitOfWork.Run(() =>
            {
                OnEbtal();
                TarikhEbtal = DateTime.Now;
                // State is set before Store so that BeforeStore writes the cancel prefix into
                // OnvanNoeSanad.
                State = EntityState.Canceled;
                Store();
            });
        }

        /// <summary>
        /// Does nothing for plain documents; goods documents override it to reverse stock and
        /// balance.
        /// </summary>
        protected virtual void OnEbtal() { }
    }

    /// <summary>
    /// The invoice-facing contract that SanadKala fulfils, partly through members it inherits from
    /// Sanad.
    /// </summary>
    public interface IFactor
    {
        int ID { get; }
        NoeSanad? NoeSanad { get; set; }
        int ShomarehSanad { get; set; }
        int ShomarehSanadMarja { get; set; }
        int ShomarehSefareshMarja { get; set; }
        string TarikhShamsi { get; set; }
        DateTime? Tarikh { get; set; }
        TarafHesab TarafMoghabel { get; set; }
        Anbar Anbar { get; set; }
        int? AnbarID { get; }
        VahedSenfi Shobeh { get; set; }
        bool IsEtebari { get; set; }
        EList<RadifSanadKala> Radifha { get; set; }
        decimal SarJam { get; set; }
        decimal Mandeh { get; set; }
        decimal KhordehPool { get; set; }
        decimal JamMaliat { get; }
        decimal JamAvarez { get; }
        string CodeZedeJal { get; set; }
        SanadDaryaftPardakht Tasvieh { get; set; }
        IEnumerable<SanadTasvieh> AsnadTasviehSanad { get; }
        IEnumerable<SanadTasvieh> AsnadTasviehSanadMarja { get; }
        bool TalighAvailable { get; }
        bool IsValid { get; }
        bool IsSemanticallyValid { get; }
        string EbtalErrors { get; }
        string EbtalWarnings { get; }
        string TaxId { get; set; }
        string TaxStatus { get; set; }
        bool? TaxSendStatus { get; set; }
        string TaxErrorMessage { get; set; }
        string TaxReferenceNumber { get; set; }
        string TaxCancelId { get; set; }
        string TaxCancelStatus { get; set; }
        bool? TaxCancelSendStatus { get; set; }
        string TaxCancelErrorMessage { get; set; }
        string TaxCancelReferenceNumber { get; set; }
        event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        void AfterCreation();
        void Validate();
        void ValidateForTaligh();
        void Save();
        void Confirm(object parameter = null);
        bool EbtalAvailable();
        void Ebtal();
        SanadDaryaftPardakht TasviehGheyrNaghdi(bool kasrAzTalab, bool ezafehVarizi);
    }

    /// <summary>A document of goods: invoices, returns, orders and warehouse documents.</summary>
    public abstract class SanadKala : Sanad, IFactor
    {
        /// <summary>
        /// Cache for the typed row view; it stays null until Radifha is first read or set.
        /// </summary>
        EList<RadifSanadKala> _radifha;

        /// <summary>
        /// Reading builds the view from stored rows once. Assigning replaces the cache, which
        /// BeforeStore then syncs, and assigning null makes the next read rebuild from
        /// RadifhaSanad.
        /// </summary>
        [Transient] public EList<RadifSanadKala> Radifha { get => Radifs(ref _radifha); set => _radifha = value; }
        public Anbar Anbar { get; set; }
        public int? AnbarID
        {
            get => Anbar?.ID;
            // Loads the warehouse from the current session only when the ID actually changes, and
            // null clears it.
            set { if (Anbar?.ID != value) Anbar = value == null ? null : SessionHandler.CurrentSession.Get<Anbar>(value.Value); }
        }
        public NoeForoosh NoeForoosh { get; set; }
        /// <summary>
        /// Copy fills this with the source document's ID, not its number.
        /// </summary>
        public int ShomarehSanadMarja { get; set; }
        /// <summary>
        /// Sefaresh.Factor fills this with the order's ID.
        /// </summary>
        public int ShomarehSefareshMarja { get; set; }
        public int ShomarehFactorAsli { get; set; }
        public DateTime? TarikhFactorAsli { get; set; }
        public string CodeZedeJal { get; set; }
        public decimal JamGhablAzKasrVaEzafeh { get; set; }
        public decimal MablaghTakhfif { get; set; }
        public decimal JamMaliat { get; set; }
        public decimal JamAvarez { get; set; }
        public decimal KhordehPool { get; set; }
        /// <summary>
        /// Sum of settlements applied on confirmation; Sefaresh.Factor carries it over to the new
        /// invoice.
        /// </summary>
        public decimal MablaghTasvieh { get; set; }
        /// <summary>
        /// Not persisted: a pending settlement that OnConfirm links and confirms together with this
        /// document.
        /// </summary>
        [Transient] public SanadDaryaftPardakht Tasvieh { get; set; }

        /// <summary>Settlements that name this document, and those that name the document it refers to.</summary>
        [Transient] public IEnumerable<SanadTasvieh> AsnadTasviehSanad => Tasviehha(ID);
        /// <summary>
        /// Null, not an empty list, when the document refers to nothing.
        /// </summary>
        [Transient] public IEnumerable<SanadTasvieh> AsnadTasviehSanadMarja => ShomarehSanadMarja == 0 ? null : Tasviehha(ShomarehSanadMarja);

        /// <summary>
        /// Finds settlement rows whose Factor has this ID and takes their documents, keeping only
        /// SanadTasvieh ones and each one once. ID 0 (not yet stored) returns an empty array
        /// without querying.
        /// </summary>
        static IEnumerable<SanadTasvieh> Tasviehha(int factorId) =>
            factorId == 0 ? new SanadTasvieh[0]
            : SessionHandler.CurrentSession.Query<RadifSanadTasvieh>().Where(r => r.Factor.ID == factorId).Select(r => r.Sanad).ToList().OfType<SanadTasvieh>().Distinct().ToList();

        /// <summary>
        /// Suspension is allowed only when nothing has been settled and any pending settlement has
        /// a zero total.
        /// </summary>
        [Transient] public bool TalighAvailable => MablaghTasvieh == 0 && (Tasvieh == null || Tasvieh.Majmoo == 0);
        /// <summary>
        /// Payments stay editable until the document is confirmed or cancelled.
        /// </summary>
        [Transient] public bool DaryaftPardakhtGhabelVirayesh => State != EntityState.Confirmed && State != EntityState.Canceled;
        [Transient] public string AllErrors => Errors;

        /// <summary>+1 when the document brings goods into the warehouse, -1 when it takes them out, 0 for none.</summary>
        protected virtual int Zarib => 0;

        /// <summary>+1 when the party owes the document's amount (sale, purchase return), -1 when it is owed.</summary>
        protected virtual int ZaribHesab => 0;

        /// <summary>
        /// For example, a sale with SarJam 1000 and KhordehPool 50 gives 950, a purchase gives
        /// -950, and kinds whose ZaribHesab is 0 give 0.
        /// </summary>
        public override decimal MablaghBedehkar => ZaribHesab * (SarJam - KhordehPool);

        protected override void BeforeStore()
        {
            // Uses the field rather than the property, so an unread view is not built only to be
            // synced.
            Sync(_radifha);
            base.BeforeStore();
        }

        /// <summary>
        /// Each row recomputes its own amounts first, then the sums are taken. With rows summing to
        /// BahayeKol 1000, Takhfif 100, Maliat 90 and Avarez 0, SarJam is 990; with KhordehPool 40
        /// and MablaghTasvieh 500, Mandeh is 450. With no rows, SarJam is 0 and Mandeh is
        /// -(KhordehPool + MablaghTasvieh).
        /// </summary>
        public void UpdateTotals()
        {
            var rows = Radifha;
            foreach (var r in rows) r.Mohasebeh();
            JamGhablAzKasrVaEzafeh = rows.Sum(r => r.BahayeKol);
            MablaghTakhfif = rows.Sum(r => r.Takhfif);
            JamMaliat = rows.Sum(r => r.Maliat);
            JamAvarez = rows.Sum(r => r.Avarez);
            SarJam = JamGhablAzKasrVaEzafeh - MablaghTakhfif + JamMaliat + JamAvarez;
            Mandeh = SarJam - KhordehPool - MablaghTasvieh;
        }

        protected override void OnValidate()
        {
            // Totals are refreshed first so the errors and the shown sums describe the same rows.
            UpdateTotals();
            if (Radifha.Count == 0) SetPropertyError(nameof(Radifha), "سند باید حداقل یک ردیف داشته باشد");
            // The "Kala" and "Meghdar" keys name row properties, since the errors are raised on
            // the document.
            if (Radifha.Any(r => r.Kala == null)) SetPropertyError("Kala", "کالای ردیف مشخص نشده است");
            if (Radifha.Any(r => r.Meghdar == 0)) SetPropertyError("Meghdar", "مقدار ردیف نباید صفر باشد");
            // A warehouse is required only by kinds that move stock; Sefaresh has Zarib 0 and
            // needs none.
            if (Zarib != 0 && Anbar == null) SetPropertyError(nameof(Anbar), "انبار مشخص نشده است");
        }

        public void ValidateForTaligh() => Validate();

        /// <summary>Suspends (Taligh) the document: stored without number, stock or settlement.</summary>
        public override void Save()
        {
            // Refreshes the sums so a suspended document is stored with current totals.
            UpdateTotals();
            base.Save();
        }

        protected override void OnConfirm()
        {
            // The base runs first so the date is set before stock moves; FactorKharid copies
            // Tarikh into the good's last purchase date.
            base.OnConfirm();
            UpdateTotals();
            // Moves Zarib × Meghdar for each row. Kinds with Zarib 0 still reach the static
            // MoveStock, which with a zero amount only saves the good.
            foreach (var r in Radifha) MoveStock(r, Zarib);
            if (Tasvieh != null && Tasvieh.Majmoo != 0)
            {
                Tasvieh.Factor = this;
                Tasvieh.TarafMoghabel = Tasvieh.TarafMoghabel ?? TarafMoghabel;
                MablaghTasvieh += Tasvieh.Majmoo;
                // A new document is stored first so the settlement's Factor already has an ID when
                // the settlement is confirmed.
                if (ID == 0) Store();
                Tasvieh.Confirm();
            }
            // Recomputed after the settlement is added. For example, SarJam 990, KhordehPool 40
            // and a settlement of 950 give 0.
            Mandeh = SarJam - KhordehPool - MablaghTasvieh;
            // Zero or below counts as settled, so overpayment is also marked settled.
            VazeyatTasvieh = Mandeh <= 0 ? Forooshgah.VazeyatTasvieh.Tasvieh : Forooshgah.VazeyatTasvieh.BaghiMandeh;
            if (TarafMoghabel != null && ZaribHesab != 0)
            {
                // The party's balance moves by ZaribHesab × Mandeh: a sale with 450 left adds 450,
                // a purchase subtracts it, and credit documents also move BedehiEtebari by the
                // same amount.
                TarafMoghabel.Mandeh += ZaribHesab * Mandeh;
                if (IsEtebari) TarafMoghabel.BedehiEtebari += ZaribHesab * Mandeh;
                TarafMoghabel.Save();
            }
        }

        protected override void OnEbtal()
        {
            // Moves each row by the opposite sign of confirmation.
            foreach (var r in Radifha) MoveStock(r, -Zarib);
            if (TarafMoghabel != null && ZaribHesab != 0)
            {
                // Subtracts using the current Mandeh, so it undoes the confirmation amount only if
                // Mandeh has not changed since.
                TarafMoghabel.Mandeh -= ZaribHesab * Mandeh;
                if (IsEtebari) TarafMoghabel.BedehiEtebari -= ZaribHesab * Mandeh;
                TarafMoghabel.Save();
            }
        }

        /// <summary>
        /// Signs the row amount by zarib; for example, Meghdar 3 with zarib -1 moves -3.
        /// </summary>
        protected virtual void MoveStock(RadifSanadKala r, int zarib) => MoveStock(Anbar, r.Kala, zarib * r.Meghdar);

        /// <summary>Adds the amount to the good's stock in the warehouse; its total becomes the sum of its warehouses. Gives the session's copy of the good.</summary>
        public static Kala MoveStock(Anbar anbar, Kala kala, decimal meghdar)
        {
            // A row without a good moves nothing, and null is returned.
            if (kala == null) return null;
            var s = SessionHandler.CurrentSession;
            // A stored good that is not attached to the session is reloaded so the session's
            // instance is changed; otherwise the passed object is used.
            var k = kala.ID != 0 && !s.Contains(kala) ? s.Get<Kala>(kala.ID) : kala;
            // Zero amounts and goods marked Khedmat leave stock alone, but the good is still saved
            // below.
            if (meghdar != 0 && !k.Khedmat)
            {
                // The ?? applies only in the warehouse branch: it finds this good's stock row
                // there or creates one. No warehouse gives no row.
                var mojoodi = anbar == null ? null : s.Query<MojoodiAnbar>().FirstOrDefault(m => m.Anbar.ID == anbar.ID && m.Kala.ID == k.ID)
                              ?? new MojoodiAnbar { Anbar = anbar, Kala = k };
                if (mojoodi != null)
                {
                    mojoodi.Mojoodi += meghdar;
                    s.SaveOrUpdate(mojoodi);
                }
                // With a warehouse, the total is this warehouse's new stock plus all other
                // warehouses' rows; for example, A goes from 10 to 7 and B holds 5, so the total
                // is 12. Without a warehouse, the old total is changed by the amount. Both the
                // passed and the session copies get the result.
                kala.Mojoodi = k.Mojoodi = mojoodi == null ? k.Mojoodi + meghdar : mojoodi.Mojoodi
                    + s.Query<MojoodiAnbar>().Where(m => m.Kala.ID == k.ID && m.Anbar.ID != anbar.ID).ToList().Sum(m => m.Mojoodi);
            }
            s.SaveOrUpdate(k);
            return k;
        }

        /// <summary>A receipt (sale, purchase return) or payment (purchase, sale return) for this document, not yet stored.</summary>
        public SanadDaryaftPardakht TasviehGheyrNaghdi(bool kasrAzTalab, bool ezafehVarizi)
        {
            // A ZaribHesab of 0 or more yields a Daryaft, which includes kinds with 0. A negative
            // value yields a Pardakht, and the two flags apply only to Daryaft.
            SanadDaryaftPardakht sanad = ZaribHesab >= 0
                ? new Daryaft { NoeSanad = Forooshgah.NoeSanad.DaryaftAtSanadForosh, KasrAzTalabAutomatically = kasrAzTalab, EzafehVariziPardakhtShavad = ezafehVarizi }
                : (SanadDaryaftPardakht)new Pardakht { NoeSanad = Forooshgah.NoeSanad.PardakhtAtSanadKharid };
            sanad.AfterCreation();
            sanad.Factor = this;
            sanad.TarafMoghabel = TarafMoghabel;
            sanad.Sandooghdar = ForooshgahContext.LoggedInSandooghdar;
            return sanad;
        }

        /// <summary>
        /// Builds an unstored, unnumbered document of type T with the same party, warehouse and
        /// branch, referring back by this ID. An unsaved source gives reference 0, which
        /// AsnadTasviehSanadMarja treats as no reference.
        /// </summary>
        protected T Copy<T>(NoeSanad noeSanad, Func<RadifSanadKala, RadifSanadKala> copyRadif) where T : SanadKala, new()
        {
            // The initializer runs after T's constructor, so the given kind replaces the kind the
            // constructor set.
            var copy = new T { NoeSanad = noeSanad };
            copy.AfterCreation();
            copy.TarafMoghabel = TarafMoghabel;
            copy.Anbar = Anbar;
            copy.Shobeh = Shobeh;
            copy.ShomarehSanadMarja = ID;
            foreach (var r in Radifha)
            {
                // copyRadif supplies the row object; only entered fields are copied, and the
                // computed amounts come from UpdateTotals through each row's Mohasebeh.
                var n = copyRadif(r);
                n.Kala = r.Kala; n.Vahed = r.Vahed; n.Meghdar = r.Meghdar; n.BahayeVahed = r.BahayeVahed;
                n.NoeTakhfif = r.NoeTakhfif; n.Takhfif = r.Takhfif; n.TakhfifDarsadi = r.TakhfifDarsadi;
                n.DarsadMaliat = r.DarsadMaliat; n.DarsadAvarez = r.DarsadAvarez; n.Tozihat = r.Tozihat;
                copy.Radifha.Add(n);
            }
            copy.UpdateTotals();
            return copy;
        }
    }

    /// <summary>
    /// A sale: stock goes out, and the party owes the remainder.
    /// </summary>
    public class FactorForoosh : SanadKala
    {
        public FactorForoosh() => NoeSanad = Forooshgah.NoeSanad.Foroosh;
        protected override int Zarib => -1;
        protected override int ZaribHesab => 1;
        public Karmand Forooshandeh { get; set; }
        /// <summary>
        /// Another name for TarafMoghabel.
        /// </summary>
        [Transient] public TarafHesab Moshtari { get => TarafMoghabel; set => TarafMoghabel = value; }
        /// <summary>A sale return of this invoice.</summary>
        public BargashtAzForoosh BargashtAzForoosh() => Copy<BargashtAzForoosh>(Forooshgah.NoeSanad.BargashtAzForoosh, r => new RadifSanadKala());
    }

    /// <summary>
    /// A purchase: stock comes in, and the party is owed the remainder.
    /// </summary>
    public class FactorKharid : SanadKala
    {
        public FactorKharid() => NoeSanad = Forooshgah.NoeSanad.Kharid;
        protected override int Zarib => 1;
        protected override int ZaribHesab => -1;
        [Transient] public TarafHesab TaminKonandeh { get => TarafMoghabel; set => TarafMoghabel = value; }
        /// <summary>A purchase return of this invoice.</summary>
        public OdatKharid Odat() => Copy<OdatKharid>(Forooshgah.NoeSanad.OdatKharid, r => new RadifSanadKala());

        protected override void MoveStock(RadifSanadKala r, int zarib)
        {
            var k = MoveStock(Anbar, r.Kala, zarib * r.Meghdar);
            // Last purchase price and date are recorded only when stock comes in, so cancelling
            // does not change them; both the session copy and the row's good are updated.
            if (zarib > 0 && k != null)
            {
                k.AkharinGheymatKharid = r.Kala.AkharinGheymatKharid = r.BahayeVahed;
                k.TarikhAkharinKharid = r.Kala.TarikhAkharinKharid = Tarikh;
            }
        }
    }

    /// <summary>
    /// A sale return: stock comes back in, and the party's balance goes down.
    /// </summary>
    public class BargashtAzForoosh : SanadKala
    {
        public BargashtAzForoosh() => NoeSanad = Forooshgah.NoeSanad.BargashtAzForoosh;
        protected override int Zarib => 1;
        protected override int ZaribHesab => -1;
    }

    /// <summary>
    /// A purchase return: stock goes out, and the party's balance goes up.
    /// </summary>
    public class OdatKharid : SanadKala
    {
        public OdatKharid() => NoeSanad = Forooshgah.NoeSanad.OdatKharid;
        protected override int Zarib => -1;
        protected override int ZaribHesab => 1;
    }

    /// <summary>An order: moves no stock until it becomes a sale invoice.</summary>
    public class Sefaresh : SanadKala
    {
        /// <summary>
        /// Zarib and ZaribHesab stay 0, so confirming an order moves neither stock nor the party's
        /// balance.
        /// </summary>
        public Sefaresh() => NoeSanad = Forooshgah.NoeSanad.Sefaresh;
        /// <summary>The sale invoice made from this order, carrying what was paid on it.</summary>
        public FactorForoosh Factor()
        {
            var factor = Copy<FactorForoosh>(Forooshgah.NoeSanad.Foroosh, r => new RadifSanadKala());
            // The order goes into the order reference; the document reference is cleared so
            // AsnadTasviehSanadMarja returns null.
            factor.ShomarehSefareshMarja = ID;
            factor.ShomarehSanadMarja = 0;
            // Carries what was paid on the order and recomputes, so an order of 1000 fully paid
            // gives an invoice with Mandeh 0.
            factor.MablaghTasvieh = MablaghTasvieh;
            factor.UpdateTotals();
            return factor;
        }
    }

    /// <summary>A warehouse document; its kind (NoeSanadAnbar) tells whether goods come in, go out or move to AnbarMaghsad.</summary>
    public class SanadAnbar : SanadKala
    {
        /// <summary>
        /// HavalehAnbar is only the default; Tadil replaces it in its initializer.
        /// </summary>
        public SanadAnbar() => NoeSanad = Forooshgah.NoeSanad.HavalehAnbar;
        public NoeSanadAnbar NoeSanadAnbar { get; set; }
        public Anbar AnbarMaghsad { get; set; }
        /// <summary>
        /// Without a NoeSanadAnbar the document counts as incoming (+1).
        /// </summary>
        protected override int Zarib => NoeSanadAnbar?.Zarib ?? 1;

        protected override void OnValidate()
        {
            base.OnValidate();
            // A transfer (Zarib 0) needs a destination different from the source warehouse.
            if (NoeSanadAnbar != null && NoeSanadAnbar.Zarib == 0 && (AnbarMaghsad == null || AnbarMaghsad.ID == Anbar?.ID))
                SetPropertyError(nameof(AnbarMaghsad), "انبار مقصد مشخص نشده است");
        }

        protected override void MoveStock(RadifSanadKala r, int zarib)
        {
            // Non-transfers, and transfers without a destination, use the signed default. A
            // transfer ignores zarib and always takes from Anbar and adds to AnbarMaghsad.
            if (NoeSanadAnbar?.Zarib != 0 || AnbarMaghsad == null) { base.MoveStock(r, zarib); return; }
            MoveStock(Anbar, r.Kala, -r.Meghdar);
            MoveStock(AnbarMaghsad, r.Kala, r.Meghdar);
        }

        protected override void OnEbtal()
        {
            // Reverses a transfer by moving the rows back from the destination; other kinds use
            // the base reversal.
            if (NoeSanadAnbar?.Zarib == 0 && AnbarMaghsad != null)
                foreach (var r in Radifha) { MoveStock(Anbar, r.Kala, r.Meghdar); MoveStock(AnbarMaghsad, r.Kala, -r.Meghdar); }
            else base.OnEbtal();
        }
    }

    /// <summary>One good's new stock in a warehouse; Tadil stores the differences as one adjustment document.</summary>
    public class TadilMojoodiKala
    {
        public int ID { get; set; }
        public Kala Kala { get; set; }
        public decimal MeghdarJadid { get; set; }

        /// <summary>
        /// Builds one adjustment document per call. Each good whose stock differs gets a row of new
        /// minus current stock, for example 10 wanted with 7 held gives +3. With no NoeSanadAnbar,
        /// Zarib is +1, so confirming adds positive differences and removes negative ones.
        /// </summary>
        public static void Tadil(IEnumerable<TadilMojoodiKala> items, Anbar anbar)
        {
            UnitOfWork.Run(() =>
            {
                // anbar must not be null, since its ID is read for every item.
                var sanad = new SanadAnbar { NoeSanad = Forooshgah.NoeSanad.TadilMojoodi, Anbar = anbar, Sandooghdar = ForooshgahContext.LoggedInSandooghdar };
                sanad.AfterCreation();
                foreach (var item in items)
                {
                    var mojoodi = SessionHandler.CurrentSession.Query<MojoodiAnbar>()
                        .Where(m => m.Anbar.ID == anbar.ID && m.Kala.ID == item.Kala.ID).Select(m => (decimal?)m.Mojoodi).FirstOrDefault() ?? 0;
                    if (item.MeghdarJadid != mojoodi)
                        sanad.Radifha.Add(new RadifSanadKala { Kala = item.Kala, Vahed = item.Kala.VahedAnbar, Meghdar = item.MeghdarJadid - mojoodi });
                }
                // Returning inside the lambda ends the unit of work without storing any document
                // when nothing differs.
                if (sanad.Radifha.Count == 0) return;
                sanad.UpdateTotals();
                sanad.Confirm();
            });
        }
    }
}
