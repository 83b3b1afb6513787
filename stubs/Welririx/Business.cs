// Stand-in for the web framework's business base (Welririx.Core.Business): binds and transactions.
using System;
using System.Globalization;
using System.Reflection;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    public interface IBusinessObject
    {
        Result SetProperty(string bind, object value);
        Result BeginTransaction();
        Result CommitTransaction();
        Result RollBackTransaction();
    }

    public abstract class BusinessObject : IBusinessObject
    {
        /// <summary>Saves the component; the grid's base update calls it.</summary>
        public virtual Result Update()
        {
            return Result.Failure;
        }

        /// <summary>Writes a value along a bind ("Type.Property.Property"), converting a string to
        /// the property's type ("" to null where null fits); NoDataFound for a bind it does not have.</summary>
        public Result SetProperty(string bind, object value)
        {
            string[] path = bind.Split('.');
            if (path[0] != GetType().Name)
                return Result.NoDataFound;
            object target = this;
            for (int i = 1; i < path.Length - 1 && target != null; i++)
            {
                PropertyInfo step = FindProperty(target, path[i]);
                target = step == null ? null : step.GetValue(target, null);
            }
            PropertyInfo property = target == null ? null : FindProperty(target, path[path.Length - 1]);
            if (property == null || !property.CanWrite)
                return Result.NoDataFound;
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            string text = value as string;
            if (text != null && type != typeof(string))
                value = text.Length == 0 && type != property.PropertyType ? null : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            property.SetValue(target, value, null);
            return Result.Success;
        }

        /// <summary>Reads the value along a bind from an item; null where the path has none.</summary>
        public static object GetValue(object item, string bind)
        {
            string[] path = bind.Split('.');
            for (int i = 1; i < path.Length && item != null; i++)
            {
                PropertyInfo property = FindProperty(item, path[i]);
                item = property == null ? null : property.GetValue(item, null);
            }
            return item;
        }

        private static PropertyInfo FindProperty(object target, string name)
        {
            PropertyInfo property = target.GetType().GetProperty(name);
            foreach (Type contract in target.GetType().GetInterfaces())
                property = property ?? contract.GetProperty(name);
            return property;
        }

        public Result BeginTransaction()
        {
            if (Database.Transaction == null)
                Database.Transaction = Database.Connection.BeginTransaction();
            return Result.Success;
        }

        public Result CommitTransaction()
        {
            if (Database.Transaction != null)
                Database.Transaction.Commit();
            Database.Transaction = null;
            return Result.Success;
        }

        public Result RollBackTransaction()
        {
            if (Database.Transaction != null)
                Database.Transaction.Rollback();
            Database.Transaction = null;
            return Result.Success;
        }
    }
}
