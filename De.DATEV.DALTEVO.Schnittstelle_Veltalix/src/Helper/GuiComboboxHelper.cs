/*
 * Builds the data for the payroll-system and consultant/client pickers. Each pair builder loads
 * all rows from one of two data contexts and keeps only those that
 * NuKoChecks.CanAccessConsultantClient allows, passing true for the isLodas path and false for the
 * other. Two builders return key/text pairs for a combo box, and two return the filtered typed
 * table itself. NuKoChecks.EnsureNuKo has to have run before any builder that checks access.
 */
using System.Collections.Generic;
using System.Data;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper
{
    public class GuiComboboxHelper
    {
        /// <summary>
        /// Holds the complete, unfiltered table from the most recent call of the first two
        /// builders, whichever context it came from; the returned list holds only the accessible
        /// subset.
        /// </summary>
        public DataTable _bmTable;

        public List<KeyValuePair<int, string>> BuildConsultantClientListLodas()
        {
            List<KeyValuePair<int, string>> consultantClientList = new List<KeyValuePair<int, string>>();
            Data.LodasDataContext context = new Data.LodasDataContext();
            _bmTable = context.GetPairOfConsultantClientLod();
            foreach (DataRow row in _bmTable.Rows)
            {
                // Rows whose Berater or Mandant is not an integer are skipped without error, and
                // the access check runs only for rows that parse.
                if (int.TryParse(row["Berater"].ToString(), out int consultant) &&
                    int.TryParse(row["Mandant"].ToString(), out int client) &&
                    NuKoChecks.CanAccessConsultantClient(consultant, client, true))
                {
                    // The key is the row's ID and the text joins the pair and the company name,
                    // e.g. Berater 1001 and Mandant 20 give "1001 / 20 " followed by
                    // Unternehmensname.
                    consultantClientList.Add(new KeyValuePair<int, string>(int.Parse(row["ID"].ToString()), row["Berater"] + " / " + row["Mandant"] + " " + row["Unternehmensname"]));
                }
            }

            return consultantClientList;
        }

        public List<KeyValuePair<int, string>> BuildConsultantClientListLug()
        {
            List<KeyValuePair<int, string>> consultantClientList = new List<KeyValuePair<int, string>>();
            Data.LugDataContext context = new Data.LugDataContext();
            _bmTable = context.GetPairOfConsultantClientLug();
            foreach (DataRow row in _bmTable.Rows)
            {
                // Same filter as the other list builder, but the access check is made for the
                // non-isLodas system.
                if (int.TryParse(row["Berater"].ToString(), out int consultant) &&
                    int.TryParse(row["Mandant"].ToString(), out int client) &&
                    NuKoChecks.CanAccessConsultantClient(consultant, client, false))
                {
                    consultantClientList.Add(new KeyValuePair<int, string>(int.Parse(row["ID"].ToString()), row["Berater"] + " / " + row["Mandant"] + " " + row["Unternehmensname"]));
                }
            }

            return consultantClientList;
        }

        public List<KeyValuePair<int, string>> BuildAbrSystemList()
        {
            Dictionary<int, string> abrDict = new Dictionary<int, string>();
            // Keys are fixed per system, 0 and 1, whichever systems are installed, so callers can
            // rely on the key rather than the list position; with neither installed the list is
            // empty.
            if (Common.LodasInstalled)
            {
                abrDict.Add(0, "LODAS");
            }
            if (Common.LugInstalled)
            {
                abrDict.Add(1, "Lohn und Gehalt");
            }

            List<KeyValuePair<int, string>> abrSystemList = new List<KeyValuePair<int, string>>();
            foreach (KeyValuePair<int, string> pair in abrDict)
            {
                abrSystemList.Add(new KeyValuePair<int, string>(pair.Key, pair.Value));
            }

            return abrSystemList;
        }

        public Data.AppDataSet.BeraterMandantDataTable BuildConsultantClientListLodasDt()
        {
            Data.LodasDataContext context = new Data.LodasDataContext();
            Data.AppDataSet.BeraterMandantDataTable cltListLodasDt = context.GetPairOfConsultantClientLod();
            for (int i = 0; i < cltListLodasDt.Count; ++i)
            {
                Data.AppDataSet.BeraterMandantRow row = (Data.AppDataSet.BeraterMandantRow)cltListLodasDt.Rows[i];
                // Typed columns need no parse step here; rows that fail the check are removed from
                // the returned table itself.
                if (!NuKoChecks.CanAccessConsultantClient(row.Berater, row.Mandant, true))
                {
                    cltListLodasDt.RemoveBeraterMandantRow(row);
                    // Removing a row shifts the later rows down, so the index steps back to
                    // examine the row now at the same position; e.g. with rows A, B, C and A
                    // removed at i = 0, i becomes -1, then 0, and B is checked next.
                    --i;
                }
            }

            return cltListLodasDt;
        }

        public Data.AppDataSet.BeraterMandantDataTable BuildConsultantClientListLugDt()
        {
            Data.LugDataContext context = new Data.LugDataContext();
            Data.AppDataSet.BeraterMandantDataTable cltListLugDt = context.GetPairOfConsultantClientLug();
            for (int i = 0; i < cltListLugDt.Count; ++i)
            {
                Data.AppDataSet.BeraterMandantRow row = (Data.AppDataSet.BeraterMandantRow)cltListLugDt.Rows[i];
                if (!NuKoChecks.CanAccessConsultantClient(row.Berater, row.Mandant, false))
                {
                    cltListLugDt.RemoveBeraterMandantRow(row);
                    --i;
                }
            }

            return cltListLugDt;
        }
    }
}
