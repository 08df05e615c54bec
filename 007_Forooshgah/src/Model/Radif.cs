using System;
using System.Linq;
using Commons.Reactive;
using Mercury.Framework;

namespace Forooshgah
{
    public abstract class RadifSanad : EntityObject
    {
        public Sanad Sanad { get; set; }
        public string Tozihat { get; set; }
    }

    /// <summary>A goods row: amount, unit price, discount, tax and levy (DarsadMaliat/DarsadAvarez are fractions).</summary>
    public class RadifSanadKala : RadifSanad
    {
        public Kala Kala { get; set; }
        public VahedKala Vahed { get; set; }
        public decimal Meghdar { get; set; }
        public decimal BahayeVahed { get; set; }
        [Transient] public decimal Gheymat { get => BahayeVahed; set => BahayeVahed = value; }
        public NoeTakhfif? NoeTakhfif { get; set; }
        public decimal Takhfif { get; set; }
        public decimal TakhfifDarsadi { get; set; }
        public decimal DarsadMaliat { get; set; }
        public decimal Maliat { get; set; }
        public decimal DarsadAvarez { get; set; }
        public decimal Avarez { get; set; }
        public decimal BahayeKol { get; set; }
        public decimal BahayeKolBaEzafatVaKosoor { get; set; }
        /// <summary>Cost of the row's goods at confirmation (last purchase price × amount).</summary>
        public decimal BahayeTamamShodeh { get; set; }
        public string BarcodeNotebook { get; set; }
        /// <summary>The row's place in its document, from 0.</summary>
        [Transient] public int Shomareh => Math.Max(0, (Sanad as SanadKala)?.Radifha.IndexOf(this) ?? 0);
        /// <summary>The row's discount percent when it is given as a percent, else 0.</summary>
        [Transient] public decimal FactorFaghatDarsad => NoeTakhfif == Forooshgah.NoeTakhfif.Darsadi ? TakhfifDarsadi : 0;
        /// <summary>The row's discount as a percent of its amount, whichever way it is given.</summary>
        [Transient] public decimal FactorDarsadTakhfif => BahayeKol == 0 ? 0 : Math.Round(Takhfif * 100 / BahayeKol, 2);
        /// <summary>The row's amount after its discount, on which tax is reckoned.</summary>
        [Transient] public decimal FactorMablaghDia => BahayeKol - Takhfif;
        [Transient] public decimal FactorMablaghMaliyat => Maliat;
        [Transient] public string TozihatRadif { get => Tozihat; set => Tozihat = value; }
        [Transient] public decimal NatijeAmaliatMojodi => Meghdar;
        public int GetKalaID() => Kala?.ID ?? 0;
        public int GetManbaPulID() => Sanad?.ID ?? 0;

        public void Mohasebeh()
        {
            BahayeKol = Meghdar * BahayeVahed;
            if (NoeTakhfif == Forooshgah.NoeTakhfif.Darsadi) Takhfif = Math.Round(BahayeKol * TakhfifDarsadi / 100, 0);
            else if (NoeTakhfif == Forooshgah.NoeTakhfif.BiTakhfif) Takhfif = 0;
            Maliat = Math.Round((BahayeKol - Takhfif) * DarsadMaliat, 0);
            Avarez = Math.Round((BahayeKol - Takhfif) * DarsadAvarez, 0);
            BahayeKolBaEzafatVaKosoor = BahayeKol - Takhfif + Maliat + Avarez;
            if (Kala != null) BahayeTamamShodeh = Meghdar * Kala.AkharinGheymatKharid;
        }
    }

    public class RadifFactorForoosh : RadifSanadKala { }
    public class RadifFactorKharid : RadifSanadKala { }

    /// <summary>A receipt/payment row; NoeVajh tells how the money moves.</summary>
    public class RadifSanadDaryaftPardakht : RadifSanad
    {
        public decimal Mablagh { get; set; }
        public NoeVajh NoeVajh { get; set; }
        public DateTime? SaveDate { get; set; }

        protected override void OnValidate()
        {
            if (Mablagh <= 0) SetPropertyError(nameof(Mablagh), "مبلغ باید بیشتر از صفر باشد");
        }
    }

    public class Naghdi : RadifSanadDaryaftPardakht
    {
        public Naghdi() => NoeVajh = NoeVajh.NaghdHesabSandoogh;
    }

    public class TakhfifNaghdi : RadifSanadDaryaftPardakht
    {
        public TakhfifNaghdi() => NoeVajh = NoeVajh.TakhfifNaghdi;
    }

    public class KartBeKart : RadifSanadDaryaftPardakht
    {
        public KartBeKart() => NoeVajh = NoeVajh.Kart;
        public KartKhan KartKhan { get; set; }
        public string ShomarehPeygiri { get; set; }
    }

    public class ElamiehVarizYaBardasht : RadifSanadDaryaftPardakht
    {
        public HesabBanki ShomarehHesabMa { get; set; }
    }

    /// <summary>The part of an invoice's balance a settlement pays.</summary>
    public class RadifSanadTasvieh : RadifSanad
    {
        public SanadKala Factor { get; set; }
        public decimal MablaghTasviehAinFactor { get; set; }
    }

    /// <summary>A receipt (Daryaft) or payment (Pardakht) document.</summary>
    public abstract class SanadDaryaftPardakht : Sanad
    {
        EList<RadifSanadDaryaftPardakht> _radifha;

        [Transient] public EList<RadifSanadDaryaftPardakht> Radifha { get => Radifs(ref _radifha); set => _radifha = value; }
        public NoeDaryaftPardakht NoeDaryaftPardakht { get; set; }
        /// <summary>The invoice it settles, or the settlement (SanadTasvieh) it pays.</summary>
        public SanadKala Factor { get; set; }
        public SanadTasvieh SanadTasvieh { get; set; }

        decimal Jam(Func<RadifSanadDaryaftPardakht, bool> f) => Radifha.Where(f).Sum(r => r.Mablagh);
        [Transient] public decimal MablaghNaghd => Jam(r => r.NoeVajh == NoeVajh.NaghdHesabSandoogh);
        [Transient] public decimal MablaghKart => Jam(r => r.NoeVajh == NoeVajh.Kart);
        [Transient] public decimal MablaghChek => Jam(r => r.NoeVajh == NoeVajh.Chek);
        [Transient] public decimal MablaghVariz => Jam(r => r.NoeVajh == NoeVajh.COA_PayDashts_DScrq);
        [Transient] public decimal Majmoo => Jam(r => true);

        /// <summary>+1 for a receipt (the party's balance falls), -1 for a payment.</summary>
        protected virtual int Zarib => 0;

        public override decimal MablaghBedehkar => -Zarib * SarJam;

        protected override void BeforeStore()
        {
            Sync(_radifha);
            SarJam = Majmoo;
            base.BeforeStore();
        }

        protected override void OnValidate()
        {
            if (Radifha.Count == 0) SetPropertyError(nameof(Radifha), "سند باید حداقل یک ردیف داشته باشد");
            foreach (var r in Radifha)
            {
                r.Validate();
                foreach (var e in r.PropertyErrors) SetPropertyError(e.Key, e.Value);
            }
        }

        protected override void OnConfirm()
        {
            base.OnConfirm();
            SarJam = Majmoo;
            SanadTasvieh?.Apply(this);
            if (TarafMoghabel != null && Factor == null && SanadTasvieh == null)
            {
                TarafMoghabel.Mandeh -= Zarib * Majmoo;
                TarafMoghabel.Save();
            }
        }

        protected override void OnEbtal()
        {
            if (TarafMoghabel != null && Factor == null && SanadTasvieh == null)
            {
                TarafMoghabel.Mandeh += Zarib * Majmoo;
                TarafMoghabel.Save();
            }
        }
    }

    public class Daryaft : SanadDaryaftPardakht
    {
        public Daryaft() => NoeSanad = Forooshgah.NoeSanad.Daryaft;
        protected override int Zarib => 1;
        public bool KasrAzTalabAutomatically { get; set; }
        public bool EzafehVariziPardakhtShavad { get; set; }
    }

    public class Pardakht : SanadDaryaftPardakht
    {
        public Pardakht() => NoeSanad = Forooshgah.NoeSanad.Pardakht;
        protected override int Zarib => -1;
    }

    /// <summary>
    /// Settlement of a party's account: which invoices (rows) are paid and by how much. Its receipt
    /// or payment (Daryaft()/Pardakht()) applies it when confirmed.
    /// </summary>
    public class SanadTasvieh : SanadVojooh
    {
        EList<RadifSanadTasvieh> _radifha;

        public SanadTasvieh() => NoeSanad = Forooshgah.NoeSanad.TasviehHesabMoshtari;

        [Transient] public EList<RadifSanadTasvieh> Radifha { get => Radifs(ref _radifha); set => _radifha = value; }

        static int Zarib(SanadKala f) => f is FactorKharid || f is BargashtAzForoosh ? -1 : 1;

        /// <summary>What the party must pay (positive) or be paid (negative) for the chosen rows.</summary>
        decimal Jam() => Radifha.Sum(r => Zarib(r.Factor) * r.MablaghTasviehAinFactor);
        /// <summary>The amount to receive or pay; ShouldCreateDaryaft tells which.</summary>
        [Transient] public decimal MablaghDastoorDaryaftPardakht => Math.Abs(Jam());
        [Transient] public bool ShouldCreateDaryaft => Jam() >= 0;

        public SanadDaryaftPardakht Daryaft() => Create(new Daryaft());
        public SanadDaryaftPardakht Pardakht() => Create(new Pardakht());

        SanadDaryaftPardakht Create(SanadDaryaftPardakht sanad)
        {
            sanad.AfterCreation();
            sanad.SanadTasvieh = this;
            sanad.TarafMoghabel = TarafMoghabel;
            sanad.Sandooghdar = ForooshgahContext.LoggedInSandooghdar;
            return sanad;
        }

        protected override void BeforeStore()
        {
            Sync(_radifha);
            SarJam = MablaghDastoorDaryaftPardakht;
            base.BeforeStore();
        }

        /// <summary>Pays each row's invoice, moves the party's balance and confirms the settlement.</summary>
        internal void Apply(SanadDaryaftPardakht payment)
        {
            foreach (var r in Radifha)
            {
                var f = r.Factor;
                f.MablaghTasvieh += r.MablaghTasviehAinFactor;
                f.Mandeh = f.SarJam - f.KhordehPool - f.MablaghTasvieh;
                f.VazeyatTasvieh = f.Mandeh <= 0 ? Forooshgah.VazeyatTasvieh.Tasvieh : Forooshgah.VazeyatTasvieh.BaghiMandeh;
                if (f.IsEtebari && f.TarafMoghabel != null) f.TarafMoghabel.BedehiEtebari -= Zarib(f) * r.MablaghTasviehAinFactor;
                SessionHandler.CurrentSession.SaveOrUpdate(f);
            }
            if (TarafMoghabel != null)
            {
                TarafMoghabel.Mandeh -= Jam();
                TarafMoghabel.Save();
            }
            Confirm();
        }
    }

    /// <summary>A document that moves funds between the store and its counterparty.</summary>
    public abstract class SanadVojooh : Sanad { }

    public class SanadMali : Sanad
    {
        EList<RadifSanadMali> _radifha;

        public SanadMali() => NoeSanad = Forooshgah.NoeSanad.SanadMali;

        [Transient] public EList<RadifSanadMali> Radifha { get => Radifs(ref _radifha); set => _radifha = value; }
        [Transient] public int? DorehMaliID => DorehMali?.ID;

        protected override void BeforeStore()
        {
            Sync(_radifha);
            base.BeforeStore();
        }
    }

    /// <summary>A voucher row: debit (IsBedehkar) or credit on a ledger account (Moein) and its detail center.</summary>
    public class RadifSanadMali : RadifSanad
    {
        public int ShomarehRadif { get; set; }
        public HesabMoein Moein { get; set; }
        public bool IsBedehkar { get; set; }
        public decimal Mablagh { get; set; }
        public NoeMarkaz NoeMarkaz { get; set; }
        public TarafHesab Markaz { get; set; }
    }
}
