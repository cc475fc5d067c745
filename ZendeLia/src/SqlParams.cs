using System.Collections.Generic;
using System.Data;

namespace ZendeLia
{
    /// <summary>
    /// The parameters of one statement, enumerated in the order they were added. A set may carry
    /// parameters the statement does not use.
    /// </summary>
    public sealed class SqlParams : List<ZendeLiaSqlParam>
    {
        public SqlParams(params ZendeLiaSqlParam[] Params) : base(Params)
        {
        }

        public SqlParams(string Name, object Value, DbType DataType) : this(new ZendeLiaSqlParam(Name, Value, DataType))
        {
        }

        public void Add(string Name, object Value, DbType DataType)
        {
            Add(new ZendeLiaSqlParam(Name, Value, DataType));
        }
    }
}
