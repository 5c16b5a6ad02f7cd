// Stand-in for Dapper.FluentColumnMapping, which no registry serves; written from the project's
// callers: a collection of per-type column maps, built fluently
// (RegisterType<T>().MapProperty(x => x.P).ToColumn("col")), and registered with Dapper as type
// maps. A mapped column fills its property; every other column binds by Dapper's default rules
// (matching name). Not the real Dapper.FluentColumnMapping.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Dapper.FluentColumnMapping
{
    public class ColumnMappingCollection
    {
        private readonly Dictionary<Type, Dictionary<string, PropertyInfo>> _maps = new Dictionary<Type, Dictionary<string, PropertyInfo>>();

        /// <summary>
        /// Starts (or continues) the column map of T.
        /// </summary>
        public TypeMapping<T> RegisterType<T>()
        {
            Dictionary<string, PropertyInfo> map;
            if (!_maps.TryGetValue(typeof(T), out map))
            {
                map = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
                _maps.Add(typeof(T), map);
            }
            return new TypeMapping<T>(map);
        }

        /// <summary>
        /// Sets the maps as Dapper's type maps for their types, for the whole process; a later
        /// registration of the same type replaces the earlier one.
        /// </summary>
        public void RegisterWithDapper()
        {
            foreach (var pair in _maps)
            {
                var columns = new Dictionary<string, PropertyInfo>(pair.Value, StringComparer.OrdinalIgnoreCase);
                SqlMapper.SetTypeMap(pair.Key, new FallbackTypeMapper(new SqlMapper.ITypeMap[]
                {
                    new CustomPropertyTypeMap(pair.Key, (type, column) =>
                    {
                        PropertyInfo property;
                        return columns.TryGetValue(column, out property) ? property : null;
                    }),
                    new DefaultTypeMap(pair.Key)
                }));
            }
        }
    }

    /// <summary>
    /// The column map of one type.
    /// </summary>
    public class TypeMapping<T>
    {
        private readonly Dictionary<string, PropertyInfo> _map;

        internal TypeMapping(Dictionary<string, PropertyInfo> map)
        {
            _map = map;
        }

        public PropertyMapping<T> MapProperty<TProperty>(Expression<Func<T, TProperty>> property)
        {
            Expression body = property.Body;
            // x => x.Flag seen as object comes wrapped in a conversion.
            while (body is UnaryExpression && (body.NodeType == ExpressionType.Convert || body.NodeType == ExpressionType.ConvertChecked))
            {
                body = ((UnaryExpression)body).Operand;
            }
            var member = body as MemberExpression;
            var propertyInfo = member == null ? null : member.Member as PropertyInfo;
            if (propertyInfo == null)
            {
                throw new ArgumentException("The expression must name a property of " + typeof(T).FullName + ".", "property");
            }
            return new PropertyMapping<T>(this, _map, propertyInfo);
        }
    }

    /// <summary>
    /// One property of a type map, waiting for its column name.
    /// </summary>
    public class PropertyMapping<T>
    {
        private readonly TypeMapping<T> _owner;
        private readonly Dictionary<string, PropertyInfo> _map;
        private readonly PropertyInfo _property;

        internal PropertyMapping(TypeMapping<T> owner, Dictionary<string, PropertyInfo> map, PropertyInfo property)
        {
            _owner = owner;
            _map = map;
            _property = property;
        }

        /// <summary>
        /// The column (matched without regard to case) that fills the property.
        /// </summary>
        public TypeMapping<T> ToColumn(string columnName)
        {
            if (string.IsNullOrEmpty(columnName)) throw new ArgumentNullException("columnName");
            _map[columnName] = _property;
            return _owner;
        }
    }

    /// <summary>
    /// Asks each type map in turn; the first that knows the column or constructor answers.
    /// </summary>
    internal class FallbackTypeMapper : SqlMapper.ITypeMap
    {
        private readonly IEnumerable<SqlMapper.ITypeMap> _mappers;

        public FallbackTypeMapper(IEnumerable<SqlMapper.ITypeMap> mappers)
        {
            _mappers = mappers.ToList();
        }

        public ConstructorInfo FindConstructor(string[] names, Type[] types)
        {
            foreach (var mapper in _mappers)
            {
                var result = mapper.FindConstructor(names, types);
                if (result != null) return result;
            }
            return null;
        }

        public ConstructorInfo FindExplicitConstructor()
        {
            foreach (var mapper in _mappers)
            {
                var result = mapper.FindExplicitConstructor();
                if (result != null) return result;
            }
            return null;
        }

        public SqlMapper.IMemberMap GetConstructorParameter(ConstructorInfo constructor, string columnName)
        {
            foreach (var mapper in _mappers)
            {
                try
                {
                    var result = mapper.GetConstructorParameter(constructor, columnName);
                    if (result != null) return result;
                }
                catch (NotSupportedException)
                {
                    // Dapper's CustomPropertyTypeMap maps properties only: the next map answers.
                }
            }
            return null;
        }

        public SqlMapper.IMemberMap GetMember(string columnName)
        {
            foreach (var mapper in _mappers)
            {
                var result = mapper.GetMember(columnName);
                if (result != null) return result;
            }
            return null;
        }
    }
}
