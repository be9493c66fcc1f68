/*
 * Month abbreviations numbered 1 to 12; the German names take both Mär and Mrz as 3.
 */
namespace De.Torderel.DALTEVO.Framework.LAUD
{
    public enum MonateDeutsch { Jan = 1, Feb, Mär, Mrz = 3, Apr, Mai, Jun, Jul, Aug, Sep, Okt, Nov, Dez}
    public enum MonateEnglish { Jan = 1, Feb, Mar, Apr, May, Jun, Jul, Aug, Sep, Oct, Nov, Dec }
}
