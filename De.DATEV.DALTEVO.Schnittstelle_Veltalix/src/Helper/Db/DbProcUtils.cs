/*
 * Thin wrappers around stored procedures on Common.AppWorkDb for named properties, sequence values
 * and locks. GetSequence and GetLock retry while their output is DBNull and return null after four
 * failed calls, so callers must handle null. A lock from GetLock is released either by the
 * returned id or by passing the same token, bnr, mnr, pnr and user to the second ReleaseLock.
 */
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper.Db
{
    public static class DbProcUtils
    {
        public static string GetProperty(string key)
        {
            // The value comes back through the return-value parameter, sized for up to 2048
            // characters.
            SqlParameter prmRes = new SqlParameter("@Result", SqlDbType.NVarChar, 2048);
            prmRes.Direction = ParameterDirection.ReturnValue;
            SqlParameter prmPN = new SqlParameter("@PropName", key);

            ArrayList parameters = new ArrayList();
            parameters.Add(prmPN);
            parameters.Add(prmRes);

            Common.AppWorkDb.ExecuteStoredProc("DATEV.daltevo_std_f_property_get", parameters);

            // A database NULL maps to null; a value that is not a string also gives null through
            // the as cast.
            if (System.DBNull.Value.Equals(prmRes.Value))
            {
                return null;
            }

            return prmRes.Value as string;
        }

        /// <summary>
        /// Writes the value under the key; nothing is read back.
        /// </summary>
        public static void SetProperty(string key, string val)
        {
            SqlParameter prmPropValue = new SqlParameter("@PropValue", val);
            SqlParameter prmPN = new SqlParameter("@PropName", key);

            ArrayList parameters = new ArrayList();
            parameters.Add(prmPN);
            parameters.Add(prmPropValue);

            Common.AppWorkDb.ExecuteStoredProc("DATEV.daltevo_std_p_property_set", parameters);
        }
        public static int? GetSequence(string key, string lockToken)
        {
            SqlParameter prmSeqName = new SqlParameter("@Sequence", key);
            SqlParameter prmLockToken = new SqlParameter("@lockToken", lockToken);

            // The same parameter list is reused on every retry, so the output parameter holds the
            // latest result.
            ArrayList parameters = new ArrayList();
            SqlParameter prmNextVal = new SqlParameter("@NextValue", SqlDbType.Int);
            prmNextVal.Direction = ParameterDirection.Output;
            parameters.Add(prmSeqName);
            parameters.Add(prmLockToken);
            parameters.Add(prmNextVal);

            bool isNull = false;

            int tryCount = 0;

            System.Random rnd = new System.Random();

            do
            {
                Common.AppWorkDb.ExecuteStoredProc("DATEV.daltevo_std_p_sequence_get", parameters);
                isNull = System.DBNull.Value.Equals(prmNextVal.Value);
                if (isNull)
                {
                    // Pauses 200 to 399 milliseconds, because Next(200) returns 0 to 199, which
                    // spreads out retries from concurrent callers.
                    Thread.Sleep(rnd.Next(200) + 200);
                }

                // At most four calls; a sleep also follows the fourth failure, so a fruitless call
                // can wait about 1.6 seconds (4 × 399 ms).
                tryCount++;
            } while (isNull && tryCount < 4);


            if (isNull)
            {
                return null;
            }
            
            // The output parameter is typed as int, so the cast unboxes the returned value.
            return (int)prmNextVal.Value;
        }

        /// <summary>
        /// Uses the same retry scheme as GetSequence: up to four calls with pauses of 200 to 399
        /// ms, and null if no lock id came back.
        /// </summary>
        public static int? GetLock(string lockToken, int bnr, int mnr, int pnr, string lockUser)
        {
            SqlParameter prmLockToken = new SqlParameter("@lockToken", lockToken);
            SqlParameter prmLockBnr = new SqlParameter("@lockBnr", bnr);
            SqlParameter prmLockMnr = new SqlParameter("@lockMnr", mnr);
            SqlParameter prmLockPnr = new SqlParameter("@lockPnr", pnr);
            SqlParameter prmLockUser = new SqlParameter("@lockUser", lockUser);

            ArrayList parameters = new ArrayList();
            SqlParameter prmLockId = new SqlParameter("@lockId", SqlDbType.Int);
            prmLockId.Direction = ParameterDirection.Output;

            parameters.Add(prmLockToken);
            parameters.Add(prmLockBnr);
            parameters.Add(prmLockMnr);
            parameters.Add(prmLockPnr);
            parameters.Add(prmLockUser);
            parameters.Add(prmLockId);
            bool isNull = false;
            System.Random rnd = new System.Random();

            int tryCount = 0;

            do
            {
                Common.AppWorkDb.ExecuteStoredProc("DATEV.daltevo_std_p_lock_get", parameters);
                isNull = System.DBNull.Value.Equals(prmLockId.Value);
                if (isNull)
                {
                    Thread.Sleep(rnd.Next(200) + 200);
                }
                tryCount++;
            } while (isNull && tryCount < 4);

            if (isNull)
            {
                return null;
            }

            return (int)prmLockId.Value;
        }

        public static void ReleaseLock(int lockId)
        {
            SqlParameter prmLockId = new SqlParameter("@lockId", lockId);

            Common.AppWorkDb.ExecuteStoredProc("DATEV.daltevo_std_p_lock_release_by_id", prmLockId);
        }

        /// <summary>
        /// Alternative release that takes the same five values passed to GetLock instead of the id.
        /// </summary>
        public static void ReleaseLock(string lockToken, int bnr, int mnr, int pnr, string lockUser)
        {
            SqlParameter prmLockToken = new SqlParameter("@lockToken", lockToken);
            SqlParameter prmLockBnr = new SqlParameter("@lockBnr", bnr);
            SqlParameter prmLockMnr = new SqlParameter("@lockMnr", mnr);
            SqlParameter prmLockPnr = new SqlParameter("@lockPnr", pnr);
            SqlParameter prmLockUser = new SqlParameter("@lockUser", lockUser);

            ArrayList parameters = new ArrayList();

            parameters.Add(prmLockToken);
            parameters.Add(prmLockBnr);
            parameters.Add(prmLockMnr);
            parameters.Add(prmLockPnr);
            parameters.Add(prmLockUser);

            Common.AppWorkDb.ExecuteStoredProc("DATEV.daltevo_std_p_lock_release", parameters);
        }
    }
}
