/*
 * Generic contract for reading and changing entities of any class type through one object, with
 * the entity type chosen on each call. Query methods return IQueryable, so callers can add further
 * operators before anything runs. The write methods return the created entity or an int result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Basics.Customer.DataAccess.Interfaces
{
    /// <summary>Generic access to the entities of a data context.</summary>
    public interface IRepository
    {
        string GetValidationErrors<T>();
        IQueryable<T> All<T>() where T : class;
        IQueryable<T> AllIncluding<T>(params Expression<Func<T, object>>[] includeProperties) where T : class;
        IQueryable<T> Filter<T>(Expression<Func<T, bool>> predicate) where T : class;
        /// <summary>
        /// Paged overload: the total comes back through the out argument, and index and size
        /// default to 0 and 50.
        /// </summary>
        IQueryable<T> Filter<T>(Expression<Func<T, bool>> filter, out int total, int index = 0, int size = 50) where T : class;
        bool Contains<T>(Expression<Func<T, bool>> predicate) where T : class;
        T Find<T>(params object[] keys) where T : class;
        T Find<T>(Expression<Func<T, bool>> predicate) where T : class;
        T Create<T>(T t) where T : class;
        void AddRange<T>(List<T> listOfObjects) where T : class;
        int Count<T>() where T : class;
        int Delete<T>(T t) where T : class;
        int Delete<T>(Expression<Func<T, bool>> predicate) where T : class;
        int Update<T>(T t) where T : class;
    }
}
