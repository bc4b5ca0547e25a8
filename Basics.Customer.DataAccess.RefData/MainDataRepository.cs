/*
 * Wraps an Entity Framework RefDataContext in generic, entity-agnostic read and write methods.
 * Reads come back as untracked queries. Because of that, Delete and Update attach entities to the
 * context before changing their state. Writes call SaveChanges at once unless ShareContext is
 * true, in which case they return 0 and leave saving to whoever owns the context. The context is
 * created in the constructor and released by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Basics.Customer.DataAccess.Interfaces;

namespace Basics.Customer.DataAccess.RefData
{
    public class MainDataRepository : IRepository, IDisposable
    {
        protected readonly RefDataContext Context;

        /// <summary>
        /// When true, Create, AddRange, Update and Delete only stage changes on Context and skip
        /// SaveChanges.
        /// </summary>
        private readonly bool ShareContext;

        protected DbSet<T> DbSet<T>() where T : class
        {
            return Context.Set<T>();
        }

        /// <summary>
        /// T only supplies the name in each message; errors from every tracked entity, of any type,
        /// are labelled with it.
        /// </summary>
        public string GetValidationErrors<T>()
        {
            StringBuilder Sb = new StringBuilder();
            var ValidationErrors = Context.GetValidationErrors();
            foreach (var eve in ValidationErrors)
            {
                foreach (var ve in eve.ValidationErrors)
                {
                    Sb.AppendLine(string.Format(
                        "DbContext Validation error entity [" + typeof(T).Name +
                        "] Property: [{0}], Error {1}",
                        ve.PropertyName,
                        ve.ErrorMessage));
                }
            }
            return Sb.ToString();
        }

        /// <summary>
        /// Passing true makes any call to this constructor a compile error, so only the
        /// file-and-password constructor can be used.
        /// </summary>
        [Obsolete("You should specify connection string", true)]
        public MainDataRepository(bool lazyLoading = true)
        {
            Context = new RefDataContext();
            if (!lazyLoading)
            {
                Context.Configuration.LazyLoadingEnabled = false;
            }
        }

        public MainDataRepository(string fileName, string password)
        {
            Context = new RefDataContext(fileName, password, true);
        }

        #region Methods        
        public void Dispose()
        {
            Context?.Dispose();
        }

        public virtual IQueryable<T> All<T>() where T : class
        {
            // Untracked results are not watched by the context; edits to them persist only through
            // Update or Delete, which attach them first.
            return DbSet<T>().AsQueryable().AsNoTracking();
        }

        public virtual IQueryable<T> AllIncluding<T>(params Expression<Func<T, object>>[] includeProperties) where T : class
        {
            IQueryable<T> DataSource = Context.Set<T>();
            foreach (Expression<Func<T, object>> includeProperty in includeProperties)
            {
                DataSource = DataSource.Include(includeProperty);
            }
            return DataSource.AsNoTracking<T>();
        }

        public virtual IQueryable<T> Filter<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            return DbSet<T>().Where(predicate).AsQueryable().AsNoTracking();
        }

        public virtual IQueryable<T> Filter<T>(Expression<Func<T, bool>> filter, out int total, int index = 0, int size = 50) where T : class
        {
            // Pages are zero-based, e.g. index 2 with size 50 skips 100 rows and takes rows 101 to
            // 150.
            var skipCount = index * size;
            // A null filter pages over the whole set.
            var _resetSet = filter != null ? DbSet<T>().Where(filter).AsQueryable() : DbSet<T>().AsQueryable();

            // total counts all matching rows before Skip and Take, so callers can work out the
            // page count.
            total = _resetSet.Count();
            _resetSet = OrderByKey(_resetSet).Skip(skipCount).Take(size);
            return _resetSet.AsQueryable().AsNoTracking();
        }

        // Every page follows the entity's first key member (LINQ to Entities also skips only in a sorted query).
        private IQueryable<T> OrderByKey<T>(IQueryable<T> source) where T : class
        {
            // Reads the key name from the model metadata through ObjectContext, since DbContext
            // does not expose key members directly.
            var keyName = ((IObjectContextAdapter)Context).ObjectContext.CreateObjectSet<T>().EntitySet.ElementType.KeyMembers[0].Name;
            var parameter = Expression.Parameter(typeof(T), "e");
            var key = Expression.Property(parameter, keyName);
            // Selects the Queryable.OrderBy overload that takes a source and a key selector,
            // closed over the entity type and key type, which are only known at run time.
            var orderBy = typeof(Queryable).GetMethods().First(m => m.Name == "OrderBy" && m.GetParameters().Length == 2).MakeGenericMethod(typeof(T), key.Type);
            return (IQueryable<T>)orderBy.Invoke(null, new object[] { source, Expression.Lambda(key, parameter) });
        }

        public bool Contains<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            // Count runs on the server, so no entities are loaded to answer the question.
            return DbSet<T>().Count(predicate) > 0;
        }

        public virtual T Find<T>(params object[] keys) where T : class
        {
            // DbSet.Find returns an entity already tracked by the context without querying, and
            // null when no row has those keys.
            return DbSet<T>().Find(keys);
        }

        public virtual T Find<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            // Unlike All and Filter, this result is tracked by the context.
            return DbSet<T>().FirstOrDefault(predicate);
        }

        public virtual T Create<T>(T t) where T : class
        {
            var newEntry = DbSet<T>().Add(t);
            if (!ShareContext) Context.SaveChanges();
            return newEntry;
        }

        public virtual void AddRange<T>(List<T> listOfObjects) where T : class
        {
            // An empty list returns without calling SaveChanges.
            if (listOfObjects.Count==0)
            {
                return;
            }
            listOfObjects.ForEach(o => DbSet<T>().Add(o));
            if (!ShareContext) Context.SaveChanges();
        }

        public virtual int Count<T>() where T : class
        {
            return DbSet<T>().Count();
        }

        public virtual int Delete<T>(T t) where T : class
        {
            var entry = Context.Entry(t);

            if (entry.State == EntityState.Detached)
            {
                DbSet<T>().Attach(t);
            }

            DbSet<T>().Remove(t);
            return ShareContext ? 0 : Context.SaveChanges();
        }

        public virtual int Update<T>(T t) where T : class
        {
            var entry = Context.Entry(t);
            // Attach followed by Modified marks every property as changed, so SaveChanges writes
            // the whole row.
            DbSet<T>().Attach(t);
            entry.State = EntityState.Modified;

            return ShareContext ? 0 : Context.SaveChanges();
        }

        public virtual int Delete<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            // Filter returns untracked entities, so each one comes back Detached and must be
            // attached before Remove can mark it deleted.
            var objects = Filter(predicate);
            foreach (var obj in objects)
            {
                var entry = Context.Entry(obj);

                if (entry.State == EntityState.Detached)
                {
                    DbSet<T>().Attach(obj);
                }

                DbSet<T>().Remove(obj);
            }

            return ShareContext ? 0 : Context.SaveChanges();
        }

        #endregion
    }
}
