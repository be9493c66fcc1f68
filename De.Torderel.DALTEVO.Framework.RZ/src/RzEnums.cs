/*
 * Enums for the column naming style, the C, N and T field format letters written to query XML, and
 * folder states with fixed integer values.
 */
using System.Data.SqlClient;
using De.Torderel.DALTEVO.Framework.Utils;



namespace De.Torderel.DALTEVO.Framework.RZ
{
    public enum DataTableColumnStyle
    {
        NONE,
        USE_KZF,
        USE_FIELDNAME
    }

    public enum RzFieldTypeEnum
    { 
        None,
        C,
        N,
        T
    }

    public enum RzFolderState
    { 
        Unknown = 0,
        
        Complete = 1,

        Sent = 2,

        Pending = 3,

        Terminated = 4 
    }
}
