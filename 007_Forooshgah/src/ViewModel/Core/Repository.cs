/*
 * Abstract repository whose subclasses supply Query. Lookup, saving, deletion and creation are
 * built on Query and on the entity's own Validate, Confirm and Delete.
 */
using Mercury.Framework;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;

namespace Forooshgah.ViewModel.Core
{
    abstract class Repository<T> : ViewModel, IRepository<T> where T : EntityObject, new()
    {
        public abstract IQueryable<T> Query();
        public void Delete(T obj)
        {
            UnitOfWork.Run(() =>
         {
             obj.Delete();
         });
        }
        public T FindById(int id)
        {
            // SingleOrDefault returns null when no row has the ID and throws if more than one row
            // does.
            return Query().SingleOrDefault(x => x.ID == id);
        }
        public bool Save(T obj)
        {
            // A null or invalid entity returns false without calling Confirm.
            if (obj == null) return false;
            obj.Validate();
            if (!obj.IsValid)
                return false;
            obj.Confirm(null);
            return true;
        }
        public T CreateNew()
        {
            var newEntity = CreateInternal();
            // AfterCreation runs before Validate, so the first validation sees whatever
            // AfterCreation sets.
            newEntity.AfterCreation();
            newEntity.Validate();
            return newEntity;
        }
        protected virtual T CreateInternal()
        {
            return new T();
        }
        public virtual DisposableQueryable<T> DisposableQuery()
        {
            return null;
        }
    }
}
