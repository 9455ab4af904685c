/*
 * Lets a DataTable be bound as a table-valued parameter through TableValuedParameter.Set with no
 * type name; reading such a value back throws NotSupportedException.
 */
using System;
using System.Data;

namespace Dapper
{
    sealed class DataTableHandler : SqlMapper.ITypeHandler
    {
        public object Parse(Type destinationType, object value)
        {
            throw new NotSupportedException();
        }

        public void SetValue(IDbDataParameter parameter, object value)
        {
            TableValuedParameter.Set(parameter, value as DataTable, null);
        }
    }
}
