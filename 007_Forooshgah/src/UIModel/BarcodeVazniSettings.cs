/*
 * Holds the BarcodeVazni settings as a keyless Parameters entity: an enable flag, a
 * TashkhisKalayeVazniMeghdar string, and four Az/Tedad integer pairs. Each property is virtual,
 * and its setter reports the old and new values through OnPropertyChanged. The read-only Length
 * adds up the four Tedad counts.
 */
using Mercury.Framework;

namespace Forooshgah.UIModel
{
    [EntityInfo(Name = "BarcodeVazniSettings", HasKey = false)]
    public class BarcodeVazniSettings : Parameters
    {

        /// <summary>
        /// Unlike the other settings classes, the fields are declared together here; they hold
        /// false, zero or null until they are set.
        /// </summary>
        private bool _barcodeVazniEnable;
        /// <summary>
        /// Each Az field pairs with the Tedad field after it, and nothing here checks that the
        /// pairs stay in order or apart.
        /// </summary>
        private int _tashkhisKalayeVazniAz;
        private int _tashkhisKalayeVazniTedad;
        /// <summary>
        /// The only string among these fields; it has no Az/Tedad partner and is left out of
        /// Length.
        /// </summary>
        private string _tashkhisKalayeVazniMeghdar;
        private int _shomarehDastgahAz;
        private int _shomarehDastgahTedad;
        private int _codeKalaAz;
        private int _codeKalaTedad;
        private int _meghdarKalaAz;
        private int _meghdarKalaTedad;
        /// <summary>
        /// BarcodeEnable
        /// </summary>
        [EntityPropertyInfo(Name = "BarcodeVazniEnable")]
        public virtual bool BarcodeVazniEnable
        {
            get { return _barcodeVazniEnable; }
            set { OnPropertyChanged("BarcodeVazniEnable", _barcodeVazniEnable, _barcodeVazniEnable = value); }
        }
        [EntityPropertyInfo(Name = "TashkhisKalayeVazniAz")]
        public virtual int TashkhisKalayeVazniAz
        {
            get { return _tashkhisKalayeVazniAz; }
            set { OnPropertyChanged("TashkhisKalayeVazniAz", _tashkhisKalayeVazniAz, _tashkhisKalayeVazniAz = value); }
        }
        [EntityPropertyInfo(Name = "TashkhisKalayeVazniTedad")]
        public virtual int TashkhisKalayeVazniTedad
        {
            get { return _tashkhisKalayeVazniTedad; }
            set { OnPropertyChanged("TashkhisKalayeVazniTedad", _tashkhisKalayeVazniTedad, _tashkhisKalayeVazniTedad = value); }
        }
        [EntityPropertyInfo(Name = "TashkhisKalayeVazniMeghdar")]
        public virtual string TashkhisKalayeVazniMeghdar
        {
            get { return _tashkhisKalayeVazniMeghdar; }
            set { OnPropertyChanged("TashkhisKalayeVazniMeghdar", _tashkhisKalayeVazniMeghdar, _tashkhisKalayeVazniMeghdar = value); }
        }

        [EntityPropertyInfo(Name = "ShomarehDastgahAz")]
        public virtual int ShomarehDastgahAz
        {
            get { return _shomarehDastgahAz; }
            set { OnPropertyChanged("ShomarehDastgahAz", _shomarehDastgahAz, _shomarehDastgahAz = value); }
        }
        [EntityPropertyInfo(Name = "ShomarehDastgahTedad")]
        public virtual int ShomarehDastgahTedad
        {
            get { return _shomarehDastgahTedad; }
            set { OnPropertyChanged("ShomarehDastgahTedad", _shomarehDastgahTedad, _shomarehDastgahTedad = value); }
        }
        [EntityPropertyInfo(Name = "CodeKalaAz")]
        public virtual int CodeKalaAz
        {
            get { return _codeKalaAz; }
            set { OnPropertyChanged("CodeKalaAz", _codeKalaAz, _codeKalaAz = value); }
        }
        [EntityPropertyInfo(Name = "CodeKalaTedad")]
        public virtual int CodeKalaTedad
        {
            get { return _codeKalaTedad; }
            set { OnPropertyChanged("CodeKalaTedad", _codeKalaTedad, _codeKalaTedad = value); }
        }
        [EntityPropertyInfo(Name = "MeghdarKalaAz")]
        public virtual int MeghdarKalaAz
        {
            get { return _meghdarKalaAz; }
            set { OnPropertyChanged("MeghdarKalaAz", _meghdarKalaAz, _meghdarKalaAz = value); }
        }
        [EntityPropertyInfo(Name = "MeghdarKalaTedad")]
        public virtual int MeghdarKalaTedad
        {
            get { return _meghdarKalaTedad; }
            set { OnPropertyChanged("MeghdarKalaTedad", _meghdarKalaTedad, _meghdarKalaTedad = value); }
        }

        /// <summary>
        /// Sums only the four Tedad values and recomputes the total on each read; the Az values and
        /// TashkhisKalayeVazniMeghdar don't enter it. With Tedad values of 2, 5, 5 and 5, it
        /// returns 17. It has no EntityPropertyInfo attribute and no setter, so changing a Tedad
        /// raises no OnPropertyChanged for Length itself.
        /// </summary>
        public int Length => TashkhisKalayeVazniTedad + ShomarehDastgahTedad + CodeKalaTedad + MeghdarKalaTedad;
    }

}
