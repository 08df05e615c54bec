/*
 * The application's stored entities, all derived from EntityObject, so each gets ID, State,
 * validation, a change snapshot and Save/Confirm/Delete. Transient properties are computed aliases
 * or lookups that change tracking ignores. Collection properties and byte arrays are ignored too,
 * because the snapshot skips every IEnumerable except string. Kala and TarafHesab require a
 * non-blank title in OnValidate, SMERole copies its permission buffer into Permissions just before
 * storing, and several classes share the EntityInfo name Sanad.
 */
using System;
using System.Collections.Generic;
using Commons.Reactive;
using Mercury.Framework;

namespace Forooshgah
{
    public class User : EntityObject
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Role is a single entity reference, so assigning another role object makes
        /// AnyPropertyChanged report a change.
        /// </summary>
        public SMERole Role { get; set; }
    }

    public class SMERole : EntityObject
    {
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Permissions is a list, so edits to it are not seen by change tracking.
        /// </summary>
        public IList<Permission> Permissions { get; set; } = new List<Permission>();
        List<Permission> _rolePermissions;
        /// <summary>
        /// Created on first read as a copy of Permissions, so edits made through it leave
        /// Permissions untouched until BeforeStore copies them back.
        /// </summary>
        [Transient] public List<Permission> RolePermissions => _rolePermissions ?? (_rolePermissions = new List<Permission>(Permissions));

        protected override void BeforeStore()
        {
            // If RolePermissions was never read, nothing is buffered and Permissions is stored as
            // it stands.
            if (_rolePermissions == null) return;
            // Clears and refills the same list instance rather than assigning a new one, so any
            // code holding Permissions sees the stored contents.
            Permissions.Clear();
            foreach (var p in _rolePermissions) Permissions.Add(p);
        }
    }

    public class Permission : EntityObject
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public Permission Parent { get; set; }
        /// <summary>
        /// Null for a permission with no Parent.
        /// </summary>
        [Transient] public int? ParentID => Parent?.ID;
    }

    public class GoroohKala : EntityObject
    {
        public string Onvan { get; set; }
    }

    public class VahedKala : EntityObject
    {
        public string Onvan { get; set; }
        public string Code { get; set; }
    }

    public class Kala : EntityObject
    {
        public string Onvan { get; set; }
        /// <summary>
        /// Nam and Kod are read-only Transient aliases of Onvan and Code, so they are never stored
        /// or tracked on their own.
        /// </summary>
        [Transient] public string Nam => Onvan;
        public long Code { get; set; }
        [Transient] public long Kod => Code;
        public string Barcode { get; set; }
        public string nameKalayeTehrani { get; set; }
        public GoroohKala GoroohKala { get; set; }
        [Transient] public string NamGorohKalaState => GoroohKala?.Onvan;
        public VahedKala Vahed { get; set; }
        [Transient] public string NamVahed => Vahed?.Onvan;
        public VahedKala VahedAnbar { get; set; }
        /// <summary>Purchase price; GheymatForoosh is the sale price, the others the partner, wholesale and fourth prices.</summary>
        public decimal Gheymat { get; set; }
        public decimal GheymatForoosh { get; set; }
        public decimal GheymatHamkar { get; set; }
        public decimal GheymatOmdeh { get; set; }
        public decimal Gheymat4 { get; set; }
        public decimal AkharinGheymatKharid { get; set; }
        public DateTime? TarikhAkharinKharid { get; set; }
        /// <summary>
        /// New goods start with GhabelForoosh and Faal set to true unless the caller sets them
        /// otherwise.
        /// </summary>
        public bool GhabelForoosh { get; set; } = true;
        public bool Faal { get; set; } = true;
        public bool Khedmat { get; set; }
        public decimal HadeaghalMeghdarKalaDarAnbar { get; set; }
        /// <summary>Stock over all warehouses, moved by confirmed documents.</summary>
        public decimal Mojoodi { get; set; }
        [Transient] public decimal MojoodiKol => Mojoodi;
        /// <summary>
        /// This is a list, so changes to it are not seen by AnyPropertyChanged.
        /// </summary>
        public IList<SerialKala> SerialHayeMojood { get; set; } = new List<SerialKala>();
        public int ShomarehHafezehTarazo { get; set; }
        public string ShenasehMaliati { get; set; }
        /// <summary>
        /// Never null: a missing ShenasehMaliati reads as an empty string.
        /// </summary>
        [Transient] public string Shenaseh => ShenasehMaliati ?? "";

        protected override void OnValidate()
        {
            // A blank or whitespace-only Onvan makes IsValid false, which blocks Confirm.
            if (string.IsNullOrWhiteSpace(Onvan)) SetPropertyError(nameof(Onvan), "عنوان کالا مشخص نشده است");
        }
    }

    public class Anbar : EntityObject
    {
        public string Onvan { get; set; }
        public int Code { get; set; }
        public VahedSenfi Shobeh { get; set; }
    }

    /// <summary>Stock of one good in one warehouse.</summary>
    public class MojoodiAnbar : EntityObject
    {
        public Anbar Anbar { get; set; }
        public Kala Kala { get; set; }
        public decimal Mojoodi { get; set; }
    }

    public class Keshvar : EntityObject
    {
        public string Nam { get; set; }
    }

    public class Ostan : EntityObject
    {
        public string Nam { get; set; }
        public Keshvar Keshvar { get; set; }
        /// <summary>
        /// KeshvarID has no setter, which alone keeps it out of the snapshot even without a
        /// Transient mark; OstanID on Shahr works the same way.
        /// </summary>
        public int? KeshvarID => Keshvar?.ID;
    }

    public class Shahr : EntityObject
    {
        public string Nam { get; set; }
        public Ostan Ostan { get; set; }
        public int? OstanID => Ostan?.ID;
    }

    /// <summary>A branch (the business unit itself is branch 1).</summary>
    public class VahedSenfi : EntityObject
    {
        public string Nam { get; set; }
        public string CodeEghtesadiJadid { get; set; }
        public string PishShomarehTelephone { get; set; }
        public string Telephone { get; set; }
        public Keshvar Keshvar { get; set; }
        public Ostan Ostan { get; set; }
        public byte[] Logo { get; set; }
        /// <summary>
        /// Logo is a byte[], which the snapshot treats as a collection, so replacing the logo does
        /// not by itself mark the entity as changed. LogoAvailable is false for both null and an
        /// empty array.
        /// </summary>
        [Transient] public bool LogoAvailable => Logo != null && Logo.Length > 0;
        public string TaxTissToken { get; set; }
        public string Address { get; set; }
        public string CodeMelli { get; set; }
        public string CodePosti { get; set; }
        public string Doornegar { get; set; }
        public string TelephoneHamrah { get; set; }
        public string ShomarehSabt { get; set; }
        public string ShenasehHafezehMaliati { get; set; }
        public Shahr Shahr { get; set; }
    }

    public class DorehMali : EntityObject
    {
        public string Onvan { get; set; }
        public DateTime? TarikhShoro { get; set; }
        public DateTime? TarikhPayan { get; set; }
        public bool Faal { get; set; }
    }

    public class Arz : EntityObject
    {
        public string Onvan { get; set; }
    }

    public class Bank : EntityObject
    {
        public string NamBank { get; set; }
        public string ShenasehBank { get; set; }
    }

    public class ShobehBank : EntityObject
    {
        public string Nam { get; set; }
        public Bank Bank { get; set; }
        public Shahr Shahr { get; set; }
    }

    public class EdarehKolOmoorMaliati : EntityObject
    {
        public string Onvan { get; set; }
    }

    public class KartKhan : EntityObject
    {
        /// <summary>
        /// This UserID is a stored int, not a User reference.
        /// </summary>
        public int UserID { get; set; }
        public NoeKart NoeKart { get; set; }
        public NoeErtebatKartKhan NoeErtebatKartKhan { get; set; }
        public string IP { get; set; }
        public string ShomarehPort { get; set; }
        public string SerialDastgah { get; set; }
        public string ShomarehPazirandeh { get; set; }
        public string ShomarehTerminal { get; set; }
        public bool PishFarz { get; set; }
    }

    /// <summary>A ledger account (Moein is its code).</summary>
    public class HesabMoein : EntityObject
    {
        public int Moein { get; set; }
        public string Onvan { get; set; }
    }

    public class NoeForoosh : EntityObject
    {
        public string Onvan { get; set; }
    }

    public class NoeDaryaftPardakht : EntityObject
    {
        public string Onvan { get; set; }
    }

    /// <summary>Kind of warehouse document; Zarib is +1 (goods in), -1 (goods out) or 0 (transfer).</summary>
    public class NoeSanadAnbar : EntityObject
    {
        public string Onvan { get; set; }
        public string Code { get; set; }
        public int Zarib { get; set; }
        /// <summary>
        /// New document kinds start active.
        /// </summary>
        public bool IsActive { get; set; } = true;
        public bool Systemi { get; set; }
    }

    public class DastehDaryaftPardakht : EntityObject
    {
        public string Onvan { get; set; }
        public string GoroohDaryaftPardakht { get; set; }
    }

    public class Eshantion : EntityObject
    {
        public decimal AzMablaghFactor { get; set; }
        public Kala KalayeEshantion { get; set; }
    }

    public class TarafHesab : EntityObject
    {
        public int Code { get; set; }
        public string Nam { get; set; }
        public string NamKhanevadegi { get; set; }
        public string Adress { get; set; }
        public string Telephone { get; set; }
        public string TelephoneHamrah { get; set; }
        public bool IsMotefaregheh { get; set; }
        public bool IsSarparast { get; set; }
        public bool IsSandooghMarkazi { get; set; }
        public string NamPedar { get; set; }
        public string PishShomareh { get; set; }
        public string Doornegar { get; set; }
        public string CodePosti { get; set; }
        public Shahr Shahr { get; set; }
        /// <summary>The party's detail center code in the accounting export.</summary>
        public int? Markaz { get; set; }
        /// <summary>
        /// Gives the runtime class name, for example "ShakhsHaghighi" for a ShakhsHaghighi
        /// instance, so lists that mix TarafHesab subclasses can tell them apart.
        /// </summary>
        [Transient] public string Type => GetType().Name;
        /// <summary>Credit limit of the party.</summary>
        public decimal MizanEtebar { get; set; }
        /// <summary>Unsettled amount of the party's confirmed credit invoices.</summary>
        public decimal BedehiEtebari { get; set; }
        /// <summary>Balance: what the party owes (positive) or is owed.</summary>
        public decimal Mandeh { get; set; }
        /// <summary>
        /// Trimmed so that a missing family name leaves no trailing space: Nam "X" with
        /// NamKhanevadegi null gives "X".
        /// </summary>
        [Transient] public string PartialTitle => (Nam + " " + NamKhanevadegi).Trim();

        protected override void OnValidate()
        {
            // A blank Nam makes the party invalid, which blocks Confirm for every TarafHesab
            // subclass.
            if (string.IsNullOrWhiteSpace(Nam)) SetPropertyError(nameof(Nam), "نام طرف حساب مشخص نشده است");
        }
    }

    public class TarafHesabBirooni : TarafHesab
    {
        /// <summary>Whether a credit sale checks the party's credit limit.</summary>
        public bool ControlEtebar { get; set; }
    }
    /// <summary>
    /// The subclasses add their own stored fields. Because the snapshot reads the runtime type,
    /// these are tracked along with the inherited ones.
    /// </summary>
    public class ShakhsHaghighi : TarafHesabBirooni
    {
        public Jensiyat? Jensiyat { get; set; }
        public string CodeMeli { get; set; }
    }
    public class ShakhsHoghooghi : TarafHesabBirooni
    {
        public string ShenasehMelli { get; set; }
        public string ShomarehEghtesadi { get; set; }
        public string ShomarehSabt { get; set; }
    }

    /// <summary>An employee; a cashier (sandooghdar) is one with a user.</summary>
    public class Karmand : TarafHesab
    {
        public User User { get; set; }
        /// <summary>
        /// Returns 0 when no user is linked, the same value EntityObject uses for an unstored ID.
        /// </summary>
        [Transient] public int UserID => User?.ID ?? 0;
    }

    public class HesabBanki : TarafHesab
    {
        public ShobehBank ShobehBank { get; set; }
        public string ShomarehHesab { get; set; }
        /// <summary>
        /// New bank accounts start with HesabFaalAst set to true.
        /// </summary>
        public bool HesabFaalAst { get; set; } = true;
    }

    /// <summary>Read-only view of the stored documents (table Sanad) for the document lists.</summary>
    [EntityInfo(Name = "Sanad")]
    public class Asnad : EntityObject
    {
        /// <summary>
        /// SanadID reads and writes ID itself, so setting it changes the key. The Transient mark
        /// keeps the same value from being snapshotted twice.
        /// </summary>
        [Transient] public int SanadID { get => ID; set => ID = value; }
        public NoeSanad? NoeSanad { get; set; }
        public int ShomarehSanad { get; set; }
        public DateTime? Tarikh { get; set; }
        public DateTime? TarikhFactorAsli { get; set; }
        public string TarikhShamsi { get; set; }
        public string OnvanNoeSanad { get; set; }
        public int? AnbarID { get; set; }
        public int? ShobehID { get; set; }
        public int? DorehMaliID { get; set; }
        public int? SandooghdarID { get; set; }
        public int? TarafMoghabelID { get; set; }
        public bool? IsEtebari { get; set; }
        public bool? IsClosed { get; set; }
        public VazeyatTasvieh? VazeyatTasvieh { get; set; }
        public decimal SarJam { get; set; }
        public decimal Mandeh { get; set; }
    }

    /// <summary>
    /// AsnadAnbar, AsnadTax and AsnadDaryaftPardakht carry the same EntityInfo name as Asnad, each
    /// with its own set of properties.
    /// </summary>
    [EntityInfo(Name = "Sanad")]
    public class AsnadAnbar : EntityObject
    {
        [Transient] public int SanadID => ID;
        public int ShomarehSanad { get; set; }
        public DateTime? Tarikh { get; set; }
        public string TarikhShamsi { get; set; }
        public string OnvanNoeSanad { get; set; }
        public int? AnbarID { get; set; }
        public int? AnbarMaghsadID { get; set; }
        public int? NoeSanadAnbarID { get; set; }
        public int? DorehMaliID { get; set; }
        public int? ShobehID { get; set; }
        public decimal SarJam { get; set; }
        /// <summary>
        /// Loads the full SanadAnbar with this ID from the current session and returns its rows of
        /// type T, or an empty array when no such document exists. As a method, it is not part of
        /// the snapshot.
        /// </summary>
        public IEnumerable<T> GetRadifha<T>() where T : RadifSanad => SessionHandler.CurrentSession.Get<SanadAnbar>(ID)?.GetRadifha<T>() ?? new T[0];
    }

    [EntityInfo(Name = "Sanad")]
    public class AsnadTax : EntityObject
    {
        [Transient] public int SanadID => ID;
        public NoeSanad? NoeSanad { get; set; }
        public int ShomarehSanad { get; set; }
        public DateTime? Tarikh { get; set; }
        public string OnvanNoeSanad { get; set; }
        public string TaxId { get; set; }
        public string TaxStatus { get; set; }
        public bool? TaxSendStatus { get; set; }
        public string TaxErrorMessage { get; set; }
    }

    [EntityInfo(Name = "Sanad")]
    public class AsnadDaryaftPardakht : EntityObject
    {
        public int? FactorID { get; set; }
        /// <summary>
        /// NoeSanad is an int here, unlike the nullable NoeSanad property on Asnad and AsnadTax.
        /// </summary>
        public int NoeSanad { get; set; }
    }
}
