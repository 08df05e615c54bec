using System;
using System.Globalization;
using System.Linq;
using Forooshgah.Helper;
using Mercury.Framework;
using NHibernate.Linq;

namespace Forooshgah.ViewModel
{
    /// <summary>
    /// First run: makes the first active financial year (this Persian year unless changed), the
    /// rows the screens read (warehouse document types, the store, a warehouse, the miscellaneous
    /// party, a unit) and, on a database without users, the first user to log in with, in a role
    /// holding every permission.
    /// </summary>
    class StartupWindowViewModel : ViewModel
    {
        string _message;

        public StartupWindowViewModel()
        {
            var calendar = new PersianCalendar();
            var year = calendar.GetYear(DateTime.Today);
            Onvan = year.ToString();
            TarikhShoro = calendar.ToDateTime(year, 1, 1, 0, 0, 0, 0);
            TarikhPayan = calendar.ToDateTime(year + 1, 1, 1, 0, 0, 0, 0).AddDays(-1);
        }

        public string Onvan { get; set; }
        public DateTime TarikhShoro { get; set; }
        public DateTime TarikhPayan { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool HasUser => SessionHandler.CurrentSession.Query<Forooshgah.User>().Any();

        public string Message
        {
            get => _message;
            set => Set(ref _message, value);
        }

        public bool Save()
        {
            var hasUser = HasUser;
            if (string.IsNullOrWhiteSpace(Onvan) || TarikhPayan < TarikhShoro || !hasUser && (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrEmpty(Password)))
            {
                Message = "اطلاعات را کامل و درست وارد کنید";
                return false;
            }
            UnitOfWork.Run(() =>
            {
                new DorehMali { Onvan = Onvan, TarikhShoro = TarikhShoro, TarikhPayan = TarikhPayan, Faal = true }.Save();
                // The warehouse document types, in the order of the ids the screens name them by.
                if (!ForooshgahContext.NoeSanadAnbar.Any())
                    foreach (var (code, onvan, zarib) in new[] { ("masraf", "مصرف داخلی", -1), ("zayeat", "ضایعات", -1), ("sarakanbargardani", "سرک انبارگردانی", 1),
                                 ("kasrianbargardani", "کسری انبارگردانی", -1), ("eftetahiyehanbar", "افتتاحیه انبار", 1), ("havalehenteghal", "حواله انتقال", 0),
                                 ("amani", "خرید امانی", 1), ("daryaftamani", "دریافت امانی", 1) })
                        new NoeSanadAnbar { Code = code, Onvan = onvan, Zarib = zarib }.Save();
                // The plainest rows the screens read: the store itself (branch 1), the default warehouse, the miscellaneous party, one unit.
                if (!ForooshgahContext.VahedSenfi.Any())
                    new VahedSenfi { Nam = "فروشگاه" }.Save();
                if (!ForooshgahContext.Anbar.Any())
                    new Anbar { Onvan = "انبار اصلی", Code = 1 }.Save();
                if (!ForooshgahContext.TarafHesabBirooni.Any(t => t.IsMotefaregheh))
                    new TarafHesabBirooni { Nam = "متفرقه", IsMotefaregheh = true }.Save();
                if (!ForooshgahContext.VahedKala.Any())
                    new VahedKala { Onvan = "عدد" }.Save();
                if (hasUser)
                    return;
                var role = new SMERole { Name = "مدیر" };
                var permissions = SessionHandler.CurrentSession.Query<Permission>().ToList();
                foreach (var name in Enum.GetNames(typeof(Permissions)).Except(permissions.Select(p => p.Name)))
                {
                    var permission = new Permission { Name = name, Description = name, Active = true };
                    permission.Save();
                    permissions.Add(permission);
                }
                role.RolePermissions.AddRange(permissions);
                role.Save();
                var user = new Forooshgah.User { UserName = UserName, Password = Password, Role = role };
                user.Save();
                new Karmand { Nam = UserName, User = user, IsSarparast = true }.Save();
            });
            return true;
        }
    }
}
