/*
 * Shows and records a warehouse stock count that is taken in rounds and turns. Load reads the
 * stored rows of a round and builds a DataTable from them. The table has one row per good and one
 * column per turn, plus one new empty turn. For a round that has no rows yet, the goods and their
 * current stock come from the default warehouse. SaveAction writes the table's newest turn as one
 * stored row per good, gives a new round its number on its first save, and then calls Load again
 * so the next turn appears.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Forooshgah.Helper;
using Forooshgah.UIModel;
using Mercury.Framework;

namespace Forooshgah.ViewModel.Report
{
    /// <summary>
    /// A stocktaking round: the goods of a warehouse with their stock when the round began
    /// (MojoodiAvalieh) and a count column per turn (Turn1, Turn2, ...). The last column is a new,
    /// empty turn; SaveCommand stores it as a row per good and shows the round again.
    /// </summary>
    public class AnbarGardaniViewModel : ViewModel
    {
        public override bool HasPermission
        {
            get { return PermissionHandler.HasPermission(Permissions.AnbarGardani); }
        }

        /// <summary>
        /// _doreh stays -1 until the first save; _turn is the number of the empty turn column that
        /// the next save stores.
        /// </summary>
        private int _doreh, _turn;
        private Anbar _anbar;
        /// <summary>
        /// Used when saving to turn each table row's KalaId back into its good.
        /// </summary>
        private Dictionary<int, Kala> _kalaha;

        private DataView _anbarGardaniList;
        public DataView AnbarGardaniList
        {
            get { return _anbarGardaniList; }
            set { Set(ref _anbarGardaniList, value); }
        }

        public FrooshgahRelayCommand SaveCommand { get; set; }

        /// <param name="doreh">The round's number; -1 starts a new round over the goods in the default warehouse.</param>
        public AnbarGardaniViewModel(int doreh)
        {
            _doreh = doreh;
            SaveCommand = new FrooshgahRelayCommand(SaveAction);
            Load();
        }

        private void Load()
        {
            var radifha = ForooshgahContext.RadifAnbarGardani.Where(r => r.Doreh == _doreh).ToList();
            // DefaultIfEmpty makes a new round's max turn 0, so it gets turn 1. With turns 1 and 2
            // stored, _turn is 3 and Turn3 is the empty column.
            _turn = radifha.Select(r => r.Turn).DefaultIfEmpty().Max() + 1;
            var table = new DataTable();
            // The KalaId key lets Rows.Find locate a good's row when stored counts are filled in.
            table.PrimaryKey = new[] { table.Columns.Add("KalaId", typeof(int)) };
            table.Columns.Add("KalaOnvan");
            table.Columns.Add("MojoodiAvalieh", typeof(decimal));
            for (var turn = 1; turn <= _turn; turn++)
                table.Columns.Add("Turn" + turn, typeof(decimal));
            if (radifha.Count == 0)
            {
                _anbar = PublicFunctions.GetDefaultAnbar();
                // Goods with no stock row in this warehouse start with a stock of 0.
                var mojoodi = ForooshgahContext.MojoodijAnbar.Where(m => m.Anbar.ID == _anbar.ID).ToList().ToDictionary(m => m.Kala.ID, m => m.Mojoodi);
                // Goods flagged Khedmat are left out; the rest are sorted by title.
                _kalaha = ForooshgahContext.Kala.Where(k => !k.Khedmat).OrderBy(k => k.Onvan).ToList().ToDictionary(k => k.ID);
                foreach (var kala in _kalaha.Values)
                    table.Rows.Add(kala.ID, kala.Onvan, mojoodi.TryGetValue(kala.ID, out var m) ? m : 0);
            }
            else
            {
                _anbar = radifha[0].Anbar;
                // The goods list is the set of goods stored in turn 1, since every save writes a
                // row for every good in the table.
                _kalaha = radifha.Where(r => r.Turn == 1).ToDictionary(r => r.Kala.ID, r => r.Kala);
                foreach (var radif in radifha.Where(r => r.Turn == 1))
                    table.Rows.Add(radif.Kala.ID, radif.Kala.Onvan, radif.MojoodiAvalieh);
                // Rows with a null Meghdar leave their cell empty (DBNull).
                foreach (var radif in radifha.Where(r => r.Meghdar != null))
                    table.Rows.Find(radif.Kala.ID)["Turn" + radif.Turn] = radif.Meghdar;
            }
            AnbarGardaniList = table.DefaultView;
        }

        private void SaveAction(object obj)
        {
            // A new round gets the highest stored round number plus one, or 1 if nothing is stored
            // yet. Later saves then append turns to that round.
            if (_doreh == -1)
                _doreh = (ForooshgahContext.RadifAnbarGardani.Max(r => (int?)r.Doreh) ?? 0) + 1;
            // All rows of one save share a single timestamp.
            var tarikh = DateTime.Now;
            // All rows are saved inside one UnitOfWork.Run call.
            UnitOfWork.Run(() =>
            {
                foreach (DataRowView row in AnbarGardaniList)
                    new RadifAnbarGardani
                    {
                        // A cell left empty is DBNull, so the as-cast stores a null Meghdar for
                        // that good. That null cell then stays empty when the round is shown
                        // again.
                        Doreh = _doreh, Turn = _turn, Anbar = _anbar, Kala = _kalaha[(int)row["KalaId"]], Tarikh = tarikh,
                        MojoodiAvalieh = (decimal)row["MojoodiAvalieh"], Meghdar = row["Turn" + _turn] as decimal?
                    }.Save();
            });
            // Reloading raises _turn. For example, saving turn 1 shows Turn1 filled and a new
            // empty Turn2.
            Load();
        }
    }
}
