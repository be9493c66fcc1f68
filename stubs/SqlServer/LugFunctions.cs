/*
 * Part of the System.Data.SqlClient stand-in (see SqlClient.cs): the scalar functions of the LuG
 * (Lohn und Gehalt) database that its queries call as DATEV.LUG_… (the schema is dropped by
 * TSql.Rewrite). Plain versions, worked out from the callers (005 LugDataContext) and the
 * stand-in LuG schema (LUG.sql):
 *  - LUG_Enum_Short(enum, value): short text of an enumeration value; enum 8032 is the gender,
 *    1 = 'm', 2 = 'w'; no text for other values (NULL);
 *  - LUG_Schalter(flag): switch as 'J' (set, non-zero) or 'N';
 *  - LUG_MABeschaeftigt(from, to, entryExit, state): 'J' when the employee is employed in the
 *    period: entryExit holds 'yyyyMMdd' (entry) or 'yyyyMMdd-yyyyMMdd' (entry-exit); state is the
 *    employee's processing state, not evaluated here. 'N' otherwise.
 */
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    [SqliteFunction(Name = "LUG_Enum_Short", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal sealed class LugEnumShort : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (Convert.ToInt32(args[0]) == 8032 && !(args[1] is DBNull))
                switch (Convert.ToInt32(args[1]))
                {
                    case 1: return "m";
                    case 2: return "w";
                }
            return DBNull.Value;
        }
    }

    [SqliteFunction(Name = "LUG_Schalter", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class LugSchalter : SqliteFunction
    {
        public override object Invoke(object[] args) => !(args[0] is DBNull) && Convert.ToInt64(args[0]) != 0 ? "J" : "N";
    }

    [SqliteFunction(Name = "LUG_MABeschaeftigt", Arguments = 4, FuncType = FunctionType.Scalar)]
    internal sealed class LugMaBeschaeftigt : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            DateTime? from = TSql.ToDate(args[0]), to = TSql.ToDate(args[1]);
            if (from == null || to == null || args[2] is DBNull)
                return "N";
            string[] entryExit = Convert.ToString(args[2], CultureInfo.InvariantCulture).Split('-');
            DateTime entry = DateTime.ParseExact(entryExit[0], "yyyyMMdd", CultureInfo.InvariantCulture);
            bool left = entryExit.Length > 1 && DateTime.ParseExact(entryExit[1], "yyyyMMdd", CultureInfo.InvariantCulture) < from;
            return entry <= to && !left ? "J" : "N";
        }
    }
}
