using System.Linq;
using Mercury.Framework;
using NHibernate.Linq;

namespace Forooshgah
{
    /// <summary>The program's entity sets over the ambient session, its state, and its reports.</summary>
    public static partial class ForooshgahContext
    {
        static IQueryable<T> Q<T>() => SessionHandler.CurrentSession.Query<T>();

        public static User User { get; set; }
    }
}
