/*
 * An internal contract over EntityObject-derived T. It offers plain and disposable queries, lookup
 * by integer id, delete, creation, and a save that returns a bool.
 */
using Mercury.Framework;
using System.Linq;

namespace Forooshgah.ViewModel.Core
{
    internal interface IRepository<T> where T : EntityObject
    {
        IQueryable<T> Query();
        DisposableQueryable<T> DisposableQuery();
        T FindById(int id);
        void Delete(T obj);
        bool Save(T obj);
        T CreateNew();
    }
}
