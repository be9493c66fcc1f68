/*
 * Stand-in for the computing centre (RZ) behind the communication centre, and for the
 * communication centre's start of the receiver. Answer runs on a worker thread for each sent
 * folder: it moves the folder to Pending, answers each DALM order from the LODAS stand-in database
 * (component P0000004, LODAS.MDF) one by one with a pause a 1-second poller can see, sets
 * Complete/100 and then starts the receiver program (004) as its own process:
 *   <receiver exe> /ComponentId <folder's component id> /CCFolderId <folder id>
 * with DALTEVO_ROOT of this process in its environment and stdin closed. The receiver is
 * DALTEVO_FV_EXE if that is set, else FV/De.Torderel.DALTEVO.Framework.FV.exe beside this program
 * (the 005 build puts it there); no receiver found → logged, the answers stay in the spool.
 *
 * A DALM command is "VNR=…␣NBW=J|N␣MON=MMYYYY-MMYYYY␣KZF=<kzf>POS=…LNG=…FOR=N|C|TNB=…␣…␣<filter>"
 * (␣ = U+00A0). The answer holds, for the order's consultant and clients Client..ClientBis, one
 * record per booking of the months asked for (u_lod_abr_buchungen with u_lod_psd_mitarbeiter and
 * u_lod_mpd_adr_daten), only of months up to the pair's billing status (u_lod_mv_mandant_verwaltung),
 * recalculation bookings only with NBW=J:
 *   header  DALM␣<VNR>␣BNR=<bnr>␣MNR=<mnr>␣MON=…␣NBW=…␣<yyyyMMdd>␣<HHmmss>␣ANZ=<records>␣
 *           (the date and time entries only for VNR=0400: 9 entries, else 7)
 *   record  <MMYYYY>␣<kzf>␣<value>␣<kzf>␣<value>␣…   in the command's kzf order
 * in ISO-8859-1. Numbers (FOR=N) go as integer digits with the kzf's implied decimals, texts
 * trimmed. The kzfs it answers (Kzfs below):
 *   SBPNR personnel number, SBLA wage type, SBBETR amount (2 decimals), SBGESCHL gender (0 male,
 *   1 female), SBVORN first name, SBNAME surname, SBUNAME company name (short, else long),
 *   SBUSTR/SBUPLZ/SBUORT company street/postcode/town, SBPSTR/SBPPLZ/SBPORT private
 *   street/postcode/town, SBEMAIL e-mail.
 * An unknown kzf is answered empty.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using De.Torderel.DALTEVO.Framework.Utils;

namespace Datev.CC.Interfaces
{
    public static class ComputingCentre
    {
        private const char Delimiter = '\u00A0';

        /// <summary>
        /// Pause between two visible steps, in milliseconds.
        /// </summary>
        public static int StepDelay = 1200;

        /// <summary>
        /// kzf → (SQL expression over the booking query below, implied decimals).
        /// </summary>
        private static readonly Dictionary<string, Tuple<string, int>> Kzfs = new Dictionary<string, Tuple<string, int>>
        {
            { "SBPNR", Tuple.Create("b.[pnr#psd]", 0) },
            { "SBLA", Tuple.Create("b.[la_eigene#mpd]", 0) },
            { "SBBETR", Tuple.Create("b.[betrag#abr]", 2) },
            { "SBGESCHL", Tuple.Create("m.[geschlecht#psd]", 0) },
            { "SBVORN", Tuple.Create("m.[vorname#psd]", 0) },
            { "SBNAME", Tuple.Create("m.[familienname#psd]", 0) },
            { "SBUNAME", Tuple.Create("COALESCE(a.[name_unternehmen_kurz#mad], a.[name_unternehmen_lang#mad])", 0) },
            { "SBUSTR", Tuple.Create("a.[strasse#mad]", 0) },
            { "SBUPLZ", Tuple.Create("a.[plz#mad]", 0) },
            { "SBUORT", Tuple.Create("a.[ort#mad]", 0) },
            { "SBPSTR", Tuple.Create("m.[strasse#psd]", 0) },
            { "SBPPLZ", Tuple.Create("m.[plz#psd]", 0) },
            { "SBPORT", Tuple.Create("m.[ort#psd]", 0) },
            { "SBEMAIL", Tuple.Create("m.[email#psd]", 0) },
        };

        public static string ReceiverExe
        {
            get { return Environment.GetEnvironmentVariable("DALTEVO_FV_EXE") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FV", "De.Torderel.DALTEVO.Framework.FV.exe"); }
        }

        internal static void Answer(CommunicationCentre cc, int folderId)
        {
            CCFolder f = null;
            try
            {
                f = (CCFolder)cc.OpenFolder(null, folderId);
                f.SetState(CCFolderState.Pending, 10);
                for (int i = 0; i < f.Orders.Count; i++)
                {
                    Thread.Sleep(StepDelay);
                    CCOrder order = (CCOrder)f.Orders[i];
                    if (f.BasisInfo == "DALM")
                        File.WriteAllBytes(order.ResponseFile, AnswerDalm(order.QueryCommand, order.Consultant, order.Client, order.ClientBis));
                    else
                        LoggingService.Log(LogLevelEnum.Error, "RZ: basis info " + f.BasisInfo + " is not answered");
                    f.SetState(CCFolderState.Pending, 10 + 80 * (i + 1) / f.Orders.Count);
                }
                Thread.Sleep(StepDelay);
                f.SetState(CCFolderState.Complete, 100);
                StartReceiver(f);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, "RZ: folder " + folderId + " failed : " + ex.Message);
                if (f != null)
                    f.SetState(CCFolderState.Terminated, f.Progress);
            }
        }

        /// <summary>
        /// The answer bytes for one DALM command of a consultant and client range.
        /// </summary>
        public static byte[] AnswerDalm(string queryCommand, int consultant, int clientFrom, int clientTo)
        {
            string[] parts = queryCommand.Split(Delimiter);
            string version = parts[0];
            bool nbw = parts[1] == "NBW=J";
            Match mon = Regex.Match(parts[2], @"^MON=(\d\d)(\d{4})-(\d\d)(\d{4})$");
            if (!mon.Success)
                throw new ArgumentException("RZ: unsupported month range " + parts[2]);
            int from = int.Parse(mon.Groups[2].Value) * 100 + int.Parse(mon.Groups[1].Value);
            int to = int.Parse(mon.Groups[4].Value) * 100 + int.Parse(mon.Groups[3].Value);
            List<string> kzfs = parts.Skip(3).Select(p => Regex.Match(p, "^KZF=(.*?)POS=")).Where(m => m.Success).Select(m => m.Groups[1].Value).ToList();

            string sql = "SELECT b.[abr_monat#abr], (SELECT MAX(v.abrechnung_stand) FROM DATEV.u_lod_mv_mandant_verwaltung v WHERE v.bnr = b.bnr AND v.mnr = b.mnr), "
                + string.Join(", ", kzfs.Select(k => Kzfs.ContainsKey(k) ? Kzfs[k].Item1 : "NULL"))
                + " FROM DATEV.u_lod_abr_buchungen b"
                + " LEFT JOIN DATEV.u_lod_psd_mitarbeiter m ON m.bnr = b.bnr AND m.mnr = b.mnr AND m.[pnr#psd] = b.[pnr#psd]"
                + " LEFT JOIN DATEV.u_lod_mpd_adr_daten a ON a.bnr = b.bnr AND a.mnr = b.mnr"
                + " WHERE b.bnr = @bnr AND b.mnr BETWEEN @mnrVon AND @mnrBis AND b.[abr_monat#abr] BETWEEN @von AND @bis"
                + " AND (@nbw = 1 OR b.[nachberechnung#abr] = 0)"
                + " ORDER BY b.mnr, b.[pnr#psd], b.[abr_monat#abr], b.[la_eigene#mpd]";

            StringBuilder records = new StringBuilder();
            int count = 0;
            string msg;
            DBFunctions lodas = new DBFunctions(Path.Combine(new ConfigDBNet(new ConfigDBCompSpec("P0000004", "Data", "1.0")).CurrentActiveDataDir, "LODAS.MDF"), out msg);
            SqlCommand cmd = new SqlCommand(sql, lodas.Connection.Connection);
            cmd.Parameters.AddWithValue("@bnr", consultant);
            cmd.Parameters.AddWithValue("@mnrVon", clientFrom);
            cmd.Parameters.AddWithValue("@mnrBis", clientTo);
            cmd.Parameters.AddWithValue("@von", from);
            cmd.Parameters.AddWithValue("@bis", to);
            cmd.Parameters.AddWithValue("@nbw", nbw ? 1 : 0);
            using (SqlDataReader r = cmd.ExecuteReader())
            {
                while (r.Read())
                {
                    // only months the pair has billed
                    int monat = Convert.ToInt32(r[0]);
                    if (r[1] == DBNull.Value || monat > Convert.ToDateTime(r[1]).Year * 100 + Convert.ToDateTime(r[1]).Month)
                        continue;
                    records.AppendFormat("{0:00}{1:0000}", monat % 100, monat / 100).Append(Delimiter);
                    for (int i = 0; i < kzfs.Count; i++)
                        records.Append(kzfs[i]).Append(Delimiter).Append(FormatValue(r[i + 2], Kzfs.ContainsKey(kzfs[i]) ? Kzfs[kzfs[i]].Item2 : 0)).Append(Delimiter);
                    count++;
                }
            }

            DateTime now = DateTime.Now;
            string header = string.Join(Delimiter.ToString(), new[] { "DALM", version, "BNR=" + consultant, "MNR=" + clientFrom, parts[2], parts[1] }
                .Concat(version == "VNR=0400" ? new[] { now.ToString("yyyyMMdd"), now.ToString("HHmmss") } : new string[0])
                .Concat(new[] { "ANZ=" + count })) + Delimiter;
            return Encoding.GetEncoding("iso-8859-1").GetBytes(header + records);
        }

        private static string FormatValue(object value, int decimals)
        {
            if (value == null || value == DBNull.Value)
                return "";
            if (value is string)
                return ((string)value).Trim().Replace(Delimiter, ' ');
            return decimal.Round(Convert.ToDecimal(value) * (decimal)Math.Pow(10, decimals)).ToString("0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Starts the receiver for a complete folder, as the communication centre does, and waits
        /// for it to end.
        /// </summary>
        private static void StartReceiver(CCFolder f)
        {
            if (!File.Exists(ReceiverExe))
            {
                LoggingService.Log(LogLevelEnum.Error, "RZ: receiver " + ReceiverExe + " not found; folder " + f.Id + " is not handed on");
                return;
            }
            ProcessStartInfo psi = new ProcessStartInfo(ReceiverExe, "/ComponentId " + f.ComponentId + " /CCFolderId " + f.Id)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                WorkingDirectory = Path.GetDirectoryName(ReceiverExe)
            };
            psi.EnvironmentVariables["DALTEVO_ROOT"] = CommunicationCentre.ConfigurationRoot;
            using (Process p = Process.Start(psi))
            {
                p.StandardInput.Close();
                p.WaitForExit();
                LoggingService.Log(LogLevelEnum.Info, "RZ: receiver for folder " + f.Id + " ended with " + p.ExitCode);
            }
        }
    }
}
