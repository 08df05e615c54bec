/*
 * Prepares one test database shared by every test class: it empties the schema, lets the program
 * create and fill it through its first-run save, and logs a user and cashier in. A static flag
 * keeps this to once per run. The static helpers give tests a common way to save seed entities,
 * confirm purchases, build sales and read per-warehouse stock. Reload clears loaded entities so
 * that later reads come from the database.
 */
using System;
using System.Linq;
using Forooshgah;
using Mercury.Framework;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Forooshgah.Tests
{
    /// <summary>
    /// Points the data layer at the test PostgreSQL database (FOROOSHGAH_TEST_DB), empties it so the
    /// program creates its schema, runs the first run and logs a cashier in.
    /// </summary>
    public class DataFixture
    {
        /// <summary>
        /// xUnit builds the fixture once for each test class. This flag stops the database from
        /// being emptied again after the first class has seeded it.
        /// </summary>
        static bool _ready;

        public DataFixture()
        {
            if (_ready) return;
            var cs = Environment.GetEnvironmentVariable("FOROOSHGAH_TEST_DB")
                     ?? "Host=localhost;Username=postgres;Password=postgres;Database=forooshgah_test";
            using (var c = new NpgsqlConnection(cs))
            {
                c.Open();
                // Dropping the public schema with CASCADE removes every table a previous run left,
                // so each run starts from an empty database.
                using (var cmd = new NpgsqlCommand("DROP SCHEMA public CASCADE; CREATE SCHEMA public;", c)) cmd.ExecuteNonQuery();
            }
            SessionHandler.ConnectionString = cs;
            SessionHandler.ProviderName = "Npgsql";
            var user = new User { UserName = "admin", Password = "1" };
            var karmand = new Karmand { Nam = "صندوقدار", User = user, IsSarparast = true };
            // The user and the Karmand holding it are saved in one unit of work, before the
            // first-run screen saves its data.
            UnitOfWork.Run(() =>
            {
                user.Save();
                karmand.Save();
            });
            new ViewModel.StartupWindowViewModel().Save();
            ForooshgahContext.User = user;
            ForooshgahContext.LoggedInSandooghdar = karmand;
            _ready = true;
        }

        public static T Stored<T>(T entity) where T : EntityObject
        {
            entity.Save();
            return entity;
        }

        /// <summary>Forgets loaded entities, so what follows is read back from the database.</summary>
        public static void Reload() => SessionHandler.ResetDefaultSession();

        public static Kala NewKala(string onvan, decimal gheymatForoosh) =>
            Stored(new Kala { Onvan = onvan, GheymatForoosh = gheymatForoosh });

        /// <summary>
        /// AfterCreation is called before any row is added, and Confirm runs inside UnitOfWork.Run.
        /// Sell follows the same order but leaves confirming to the caller, who may still change
        /// the invoice it returns.
        /// </summary>
        public static void Buy(Anbar anbar, TarafHesab taminKonandeh, Kala kala, decimal meghdar, decimal gheymat)
        {
            var factor = new FactorKharid { Anbar = anbar, TarafMoghabel = taminKonandeh };
            factor.AfterCreation();
            factor.Radifha.Add(new RadifSanadKala { Kala = kala, Meghdar = meghdar, BahayeVahed = gheymat });
            UnitOfWork.Run(() => factor.Confirm());
        }

        public static FactorForoosh Sell(Anbar anbar, TarafHesab moshtari, bool etebari, params (Kala Kala, decimal Meghdar)[] radifha)
        {
            var factor = new FactorForoosh { Anbar = anbar, TarafMoghabel = moshtari, IsEtebari = etebari };
            factor.AfterCreation();
            // Each row is priced at the good's GheymatForoosh, so 2 units of a 2000 good make
            // 4000.
            foreach (var r in radifha) factor.Radifha.Add(new RadifSanadKala { Kala = r.Kala, Meghdar = r.Meghdar, BahayeVahed = r.Kala.GheymatForoosh });
            return factor;
        }

        /// <summary>Names an MKII Radin scale on this machine in the user's settings; saving them connects it.</summary>
        public static MKII.Net.Workstation RadinScale()
        {
            var vm = new ViewModel.Setting.SettingViewModel();
            vm.LoadKartKhanList();
            vm.RadinScaleSetting.Network = true;
            vm.RadinScaleSetting.IsMKII = true;
            vm.RadinScaleSetting.ServerIP = "127.0.0.1";
            vm.RadinScaleSetting.PortNumber = 5002;
            Assert.True(vm.Save());
            // Index 0 is taken to be the scale that the saved settings just connected.
            return MKII.Net.NetworkManager.GetScaleByIndex(0);
        }

        /// <summary>
        /// The query is run into a list before FirstOrDefault is applied, and a warehouse holding
        /// no row for the good reads as 0.
        /// </summary>
        public static decimal Mojoodi(Anbar anbar, Kala kala) =>
            ForooshgahContext.MojoodijAnbar.Where(m => m.Anbar.ID == anbar.ID && m.Kala.ID == kala.ID).Select(m => m.Mojoodi).ToList().FirstOrDefault();
    }
}
