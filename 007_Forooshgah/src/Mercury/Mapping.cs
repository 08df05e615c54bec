using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Event;
using NHibernate.Mapping.ByCode;
using NHibernate.Tool.hbm2ddl;

namespace Mercury.Framework
{
    /// <summary>
    /// Maps every EntityObject of this assembly by convention: a table per root class named after
    /// it (subclasses share it, told apart by a Discriminator column), a column per stored
    /// property, "PropertyID" columns for references, collections as bags keyed by the child's
    /// back reference. A read-only "XID" beside a reference X reads X's column, so queries can
    /// filter on it. The schema is created or completed from the mappings on first use.
    /// </summary>
    static class Mapping
    {
        public static ISessionFactory BuildSessionFactory((string ConnectionString, string Provider) connection)
        {
            var postgres = connection.Provider.IndexOf("Npgsql", StringComparison.OrdinalIgnoreCase) >= 0;
            var cfg = new Configuration().DataBaseIntegration(db =>
            {
                db.ConnectionString = connection.ConnectionString;
                if (postgres) { db.Dialect<NHibernate.Dialect.PostgreSQL83Dialect>(); db.Driver<NHibernate.Driver.NpgsqlDriver>(); }
                else { db.Dialect<NHibernate.Dialect.MsSql2012Dialect>(); db.Driver<NHibernate.Driver.SqlClientDriver>(); }
                db.KeywordsAutoImport = Hbm2DDLKeyWords.AutoQuote;
            });
            var types = AssemblyTypes().Where(IsEntity).ToList();
            cfg.AddMapping(BuildMapper(types).CompileMappingFor(types));
            cfg.AppendListeners(ListenerType.PostLoad, new IPostLoadEventListener[] { new SnapshotListener() });
            new SchemaUpdate(cfg).Execute(false, true);
            return cfg.BuildSessionFactory();
        }

        // Types that need WPF can't load where it is missing (Mono); the entities need none.
        static IEnumerable<Type> AssemblyTypes()
        {
            try { return typeof(Mapping).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        static bool IsEntity(Type t) => t.IsSubclassOf(typeof(EntityObject)) && !t.IsNested;

        static Type Root(Type t)
        {
            while (t.BaseType != typeof(EntityObject)) t = t.BaseType;
            return t;
        }

        static Type ElementType(Type t) =>
            t.IsGenericType && typeof(System.Collections.IEnumerable).IsAssignableFrom(t) ? t.GetGenericArguments()[0] : null;

        static ModelMapper BuildMapper(List<Type> types)
        {
            var mapper = new ConventionModelMapper();
            mapper.IsEntity((t, declared) => IsEntity(t));
            mapper.IsRootEntity((t, declared) => t.BaseType == typeof(EntityObject));
            mapper.IsTablePerClassHierarchy((t, declared) => types.Any(o => o != t && Root(o) == Root(t)));
            mapper.IsPersistentProperty((m, declared) => m is PropertyInfo p && IsStored(p));
            mapper.BeforeMapClass += (i, t, c) =>
            {
                c.Table(t.GetCustomAttribute<EntityInfoAttribute>()?.Name ?? t.Name);
                c.Lazy(false);
                // A sequence per table (PostgreSQL), as SQL Server's identity: fixed rows keep their ids.
                c.Id(t.GetProperty("ID"), id => { id.Column("ID"); id.Generator(Generators.Native, g => g.Params(new { sequence = t.Name.ToLowerInvariant() + "_id_seq" })); });
                if (types.Any(o => o != t && t.IsAssignableFrom(o)))
                {
                    c.Discriminator(d => d.Column("Discriminator"));
                    c.DiscriminatorValue(t.Name);
                }
            };
            mapper.BeforeMapSubclass += (i, t, c) => { c.Lazy(false); c.DiscriminatorValue(t.Name); };
            mapper.BeforeMapProperty += (i, m, p) =>
            {
                p.Column(m.ToColumnName());
                if (m.LocalMember.GetPropertyOrFieldType() == typeof(string)) p.Length(4000);
                if (m.LocalMember is PropertyInfo r && (r.GetSetMethod() == null || ReferenceKey(r))) { p.Access(Accessor.ReadOnly); p.Insert(false); p.Update(false); }
            };
            mapper.BeforeMapManyToOne += (i, m, p) =>
            {
                p.Column(m.ToColumnName() + "ID");
                p.Lazy(LazyRelation.NoLazy);
                p.Fetch(FetchKind.Select);
                p.Cascade(Cascade.None);
            };
            // A collection is one-to-many when its element refers back to the owner, else many-to-many
            // through a table named after the owner and the property.
            mapper.IsOneToMany((m, declared) => BackReference(m) != null);
            mapper.IsManyToMany((m, declared) => m is PropertyInfo p && ElementType(p.PropertyType) != null && BackReference(m) == null);
            mapper.BeforeMapBag += (i, m, p) =>
            {
                var owner = m.GetContainerEntity(i);
                var back = BackReference(m.LocalMember);
                p.Key(k => k.Column(back != null ? back.Name + "ID" : Root(owner).Name + "ID"));
                p.Inverse(back != null);
                if (back != null) p.Cascade(Cascade.All | Cascade.DeleteOrphans);
                else p.Table(owner.Name + m.LocalMember.Name);
                p.Lazy(CollectionLazy.Lazy);
            };
            mapper.BeforeMapManyToMany += (i, m, p) => p.Column(Root(ElementType(m.LocalMember.GetPropertyOrFieldType())).Name + "ID");
            return mapper;
        }

        static PropertyInfo BackReference(MemberInfo m)
        {
            var child = m is PropertyInfo p ? ElementType(p.PropertyType) : null;
            return child == null || !IsEntity(child) ? null : StoredProperties(child).FirstOrDefault(c => c.PropertyType.IsAssignableFrom(m.DeclaringType) && !typeof(System.Collections.IEnumerable).IsAssignableFrom(c.PropertyType));
        }

        static IEnumerable<PropertyInfo> StoredProperties(Type t) => t.GetProperties().Where(IsStored);

        static bool IsStored(PropertyInfo p)
        {
            if (!p.CanRead || p.IsDefined(typeof(TransientAttribute), true) || p.GetIndexParameters().Length > 0) return false;
            if (p.GetSetMethod() == null || ReferenceKey(p)) return ReferenceKey(p);
            var el = ElementType(p.PropertyType);
            return p.PropertyType == typeof(string) || el == null ? true : IsEntity(el);
        }

        static bool ReferenceKey(PropertyInfo p) =>
            p.PropertyType == typeof(int?) && p.Name.EndsWith("ID") && p.DeclaringType.GetProperty(p.Name.Substring(0, p.Name.Length - 2)) is PropertyInfo r && IsEntity(r.PropertyType);

        class SnapshotListener : IPostLoadEventListener
        {
            public void OnPostLoad(PostLoadEvent @event) => (@event.Entity as EntityObject)?.TakeSnapshot();
        }
    }
}
